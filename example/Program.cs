using System;
using System.Globalization;
using UnityEngine;

// Starts the game as a player would: the scene named by the first argument (default Intro), then
// commands typed one a line until the input ends or `quit`. What the game shows or plays is printed
// through Host.Output.
public static class Program
{
	static Vector3 mouse;

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "Intro");
		string line;
		// Stops at the end of the input, where ReadLine gives null, or when Run returns false on
		// quit.
		while ((line = Console.ReadLine()) != null && Run(line)) {
		}
	}

	public static void Start(string scene)
	{
		Host.Reset();
		Host.SceneBuilder = Scenes.Build;
		Host.LoadScene(scene);
	}

	// Runs one command; false on quit.
	public static bool Run(string line)
	{
		// A count of 2 splits off only the command, so the rest of the line stays one argument
		// with its spaces: "type a b" types "a b".
		string[] words = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # are skipped, so scripts can hold comments.
		if (words.Length == 0 || words[0].StartsWith("#")) {
			return true;
		}
		// The argument can keep spaces left over from the split, so it is trimmed again.
		string argument = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0]) {
		case "quit":
			return false;
		case "frames":
			Host.Frames(int.Parse(argument));
			break;
		case "seconds":
			// Counts 60 frames a second, so "seconds 1.5" runs 90 frames. The invariant culture
			// makes "1.5" parse the same in every locale.
			Host.Frames((int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) * 60));
			break;
		case "click":
			Click(argument);
			break;
		case "press":
			// Any argument other than "left" presses the right half. The point sits a quarter of
			// the width in from that side, at mid-height: on an 800-wide screen, x is 200 or 600.
			mouse = new Vector3(argument == "left" ? Screen.width / 4f : Screen.width * 3 / 4f, Screen.height / 2f, 0);
			Host.SetMouse(mouse, true);
			break;
		case "release":
			// Releases at the last pressed or clicked point, so a press can be let go without
			// repeating its side.
			Host.SetMouse(mouse, false);
			break;
		case "key":
			KeyCode key;
			if (!Enum.TryParse(argument, true, out key)) {
				Host.Output("unknown key " + argument);
				break;
			}
			Host.PressKey(key);
			// One frame runs so the game reads the key before the next command.
			Host.Frame();
			break;
		case "type":
			Host.TypeText(argument);
			Host.Frame();
			break;
		case "show":
			Show();
			break;
		default:
			Host.Output("unknown command " + line);
			break;
		}
		return true;
	}

	// Mouse down on the object for one frame, up the next, at its place on screen (kept inside it).
	static void Click(string name)
	{
		GameObject target = Find(name);
		if (target == null) {
			Host.Output("no object " + name);
			return;
		}
		Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
		// Clamped to the last pixel, so an object partly off screen is clicked at the screen's
		// edge.
		mouse = new Vector3(Math.Clamp(p.x, 0, Screen.width - 1), Math.Clamp(p.y, 0, Screen.height - 1), 0);
		Host.SetMouse(mouse, true);
		Host.Frame();
		Host.SetMouse(mouse, false);
		Host.Frame();
	}

	// The active object of that name, preferably one that is seen.
	static GameObject Find(string name)
	{
		GameObject found = null;
		// The first match that is seen wins. Otherwise the first active match is used, and null is
		// returned when there is none.
		foreach (GameObject go in Host.Objects) {
			if (go.name != name || !go.activeInHierarchy) {
				continue;
			}
			if (Seen(go)) {
				return go;
			}
			if (found == null) {
				found = go;
			}
		}
		return found;
	}

	static bool Seen(GameObject go)
	{
		Renderer renderer = go.renderer;
		Camera camera = Camera.main;
		if (renderer == null || !renderer.enabled || camera == null) {
			return false;
		}
		Bounds b = renderer.bounds;
		Vector3 c = camera.transform.position;
		// Assumes an orthographic camera: h is half the view's height and w is half its width.
		// With size 1.2 on a 16:9 screen, w is about 2.13.
		float h = camera.orthographicSize;
		float w = h * Screen.width / Screen.height;
		// Overlap test: the bounds count as seen while any part lies in the view, judged on x and
		// y only.
		return Math.Abs(b.center.x - c.x) <= w + b.size.x / 2 && Math.Abs(b.center.y - c.y) <= h + b.size.y / 2;
	}

	// One line for every active object seen: name, position, sprite, text.
	static void Show()
	{
		foreach (GameObject go in Host.Objects) {
			if (!go.activeInHierarchy || !Seen(go)) {
				continue;
			}
			Vector3 p = go.transform.position;
			// Two decimals in the invariant culture keep printed lines the same everywhere.
			string line = go.name + " (" + p.x.ToString("0.00", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0.00", CultureInfo.InvariantCulture) + ")";
			SpriteRenderer sprite = go.renderer as SpriteRenderer;
			if (sprite != null && sprite.sprite != null) {
				line += " " + sprite.sprite.name;
			}
			TextMesh text = go.GetComponent<TextMesh>();
			if (text != null) {
				line += " \"" + text.text + "\"";
			}
			Host.Output(line);
		}
	}
}
