// Stand-in for Unity (UnityEngine): application, time, input, resources, sound and saved preferences.
// What a player would see or hear elsewhere (a sound, a web page, a log) is one line through Host.Output.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer,
		WindowsWebPlayer,
		LinuxPlayer
	}

	public static class Application
	{
		public static int targetFrameRate = -1;

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		// The scene changes at the end of the frame.
		public static void LoadLevel(string name)
		{
			Host.pendingScene = name;
		}

		// Done at the end of this frame; the scene changes at the end of the next.
		public static AsyncOperation LoadLevelAsync(string name)
		{
			Host.pendingAsync = new AsyncOperation();
			Host.pendingAsyncScene = name;
			return Host.pendingAsync;
		}

		public static void OpenURL(string url)
		{
			Host.Output("url " + url);
		}

		public static void ExternalEval(string script)
		{
			Host.Output("eval " + script);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			Host.Output("call " + functionName + " " + string.Join(" ", args));
		}

		public static void Quit()
		{
			Host.Output("quit");
		}

		public static void CaptureScreenshot(string filename)
		{
			Host.Output("screenshot " + filename);
		}
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float fixedDeltaTime { get { return 1f / 60f; } }
		public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
		public static float unscaledDeltaTime { get { return fixedDeltaTime; } }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public enum KeyCode
	{
		Backspace,
		Space,
		Escape
	}

	// Set by the host each frame from the typed commands.
	public static class Input
	{
		internal static bool held;
		internal static bool wasHeld;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }
		public static string inputString { get; internal set; } = "";

		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Host.Output("log " + message);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	// A silent placeholder: the game's sounds are missing.
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float pitch = 1;
		private bool playing;

		// Clips are silent and of no length: only a looping one goes on playing.
		public bool isPlaying { get { return playing && loop; } }

		public void Play()
		{
			if (clip != null) {
				playing = true;
				Host.Output("sound " + clip.name);
			}
		}

		public void Stop()
		{
			if (isPlaying) {
				Host.Output("stop " + clip.name);
			}
			playing = false;
		}
	}

	// Loads from the Resources folder beside the program: path.xml or path.txt is a TextAsset;
	// any other path is a silent AudioClip named by the path (the art and sounds are missing).
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type)
		{
			foreach (string extension in new string[] { ".xml", ".txt" }) {
				string file = Path.Combine(Host.ResourcesPath, path + extension);
				if (File.Exists(file)) {
					return new TextAsset() { name = path, text = File.ReadAllText(file) };
				}
			}
			if (type == typeof(TextAsset)) {
				return null;
			}
			return new AudioClip() { name = path };
		}
	}

	// Reads file:// URLs; there is no network.
	public class WWW
	{
		public bool isDone { get { return true; } }
		public string text { get; private set; }

		public WWW(string url)
		{
			text = url.StartsWith("file://") && File.Exists(url.Substring(7)) ? File.ReadAllText(url.Substring(7)) : "";
		}
	}

	// Kept in a plain text file, one "key<TAB>value" a line: PlayerPrefs.txt in the working folder,
	// or the file that the environment variable PLAYERPREFS names.
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt"; }
		}

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null) {
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath)) {
						foreach (string line in File.ReadAllLines(FilePath)) {
							int tab = line.IndexOf('\t');
							if (tab > 0) {
								values[line.Substring(0, tab)] = line.Substring(tab + 1);
							}
						}
					}
				}
				return values;
			}
		}

		internal static void Reload()
		{
			values = null;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string value;
			int result;
			return Values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString();
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values) {
				lines.Add(pair.Key + "\t" + pair.Value);
			}
			File.WriteAllLines(FilePath, lines);
		}
	}
}
