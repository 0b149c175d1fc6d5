// Stand-in for Unity (UnityEngine): the player loop that Unity would run. The host (the example, or a
// test) builds scenes through SceneBuilder, runs frames of 1/60 s and sets the input between them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static Action<string> SceneBuilder;
		public static Action<string> Output = Console.WriteLine;
		public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string CurrentScene { get; private set; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Collider2D> colliders = new List<Collider2D>();
		internal static List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		internal static List<Camera> cameras = new List<Camera>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> destroyQueue = new List<Object>();

		internal static string pendingScene;
		internal static AsyncOperation pendingAsync;
		internal static string pendingAsyncScene;

		private static bool nextHeld;
		private static Vector3 nextMouse;
		private static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		private static string nextText = "";

		private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		private static Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

		public static IEnumerable<GameObject> Objects
		{
			get
			{
				foreach (GameObject go in objects.ToArray()) {
					if (!go.destroyed && !go.isAsset) {
						yield return go;
					}
				}
			}
		}

		public static void LoadScene(string name)
		{
			pendingScene = null;
			pendingAsync = null;
			foreach (GameObject go in objects) {
				if (!Root(go).kept) {
					MarkDestroyed(go);
				}
			}
			Sweep();
			Time.timeSinceLevelLoad = 0;
			CurrentScene = name;
			Output("scene " + name);
			SceneBuilder(name);
		}

		public static void Reset()
		{
			foreach (GameObject go in objects) {
				MarkDestroyed(go);
			}
			Sweep();
			coroutines.Clear();
			destroyQueue.Clear();
			pendingScene = null;
			pendingAsync = null;
			CurrentScene = null;
			Time.time = 0;
			Time.timeSinceLevelLoad = 0;
			Time.timeScale = 1;
			nextHeld = false;
			nextMouse = Vector3.zero;
			nextKeys.Clear();
			nextText = "";
			Input.held = false;
			Input.wasHeld = false;
			Input.keys.Clear();
			Input.inputString = "";
			Random.generator = new System.Random(1);
			Physics2D.Reset();
			PlayerPrefs.Reload();
		}

		public static void MakePrefab(GameObject go)
		{
			go.asset = true;
		}

		public static void SetMouse(Vector3 screenPosition, bool held)
		{
			nextMouse = screenPosition;
			nextHeld = held;
		}

		public static void PressKey(KeyCode key)
		{
			nextKeys.Add(key);
		}

		public static void TypeText(string text)
		{
			nextText = text;
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) {
				Frame();
			}
		}

		/// <summary>
		/// Each frame runs exactly one FixedUpdate pass and one physics step before Update, whereas
		/// Unity runs its fixed step on its own timer, zero or several times in a frame.
		/// </summary>
		public static void Frame()
		{
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;

			Input.wasHeld = Input.held;
			Input.held = nextHeld;
			Input.mousePosition = nextMouse;
			Input.keys = nextKeys;
			nextKeys = new HashSet<KeyCode>();
			Input.inputString = nextText;
			nextText = "";

			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.started && Running(b)) {
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.started && Running(b)) {
					Call(b, "FixedUpdate");
				}
			}
			Physics2D.Step();
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.started && Running(b)) {
					Call(b, "Update");
				}
			}
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) {
					coroutines.Remove(c);
				} else if (c.Ready() && !c.Step()) {
					coroutines.Remove(c);
				}
			}

			foreach (Object o in destroyQueue.ToArray()) {
				MarkDestroyed(o);
			}
			destroyQueue.Clear();
			Sweep();

			if (pendingScene != null) {
				LoadScene(pendingScene);
			} else if (pendingAsync != null) {
				if (pendingAsync.isDone) {
					LoadScene(pendingAsyncScene);
				} else {
					// The scene loads at the end of the frame after the one in which the load was
					// requested, whereas in Unity the time depends on how long loading takes.
					pendingAsync.isDone = true;
				}
			}
		}

		private static bool Running(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.isAsset;
		}

		private static GameObject Root(GameObject go)
		{
			while (go.transform.parentTransform != null) {
				go = go.transform.parentTransform.gameObject;
			}
			return go;
		}

		private static void MarkDestroyed(Object o)
		{
			o.destroyed = true;
			GameObject go = o as GameObject;
			if ((object)go != null) {
				foreach (Component c in go.components) {
					c.destroyed = true;
				}
				foreach (Transform child in go.transform.children) {
					MarkDestroyed(child.gameObject);
				}
			} else {
				Component component = (Component)o;
				component.gameObject.components.Remove(component);
			}
		}

		private static void Sweep()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			colliders.RemoveAll(o => o.destroyed);
			bodies.RemoveAll(o => o.destroyed);
			cameras.RemoveAll(o => o.destroyed);
			foreach (GameObject go in objects) {
				go.transform.children.RemoveAll(t => t.destroyed);
				if (go.transform.parentTransform != null && go.transform.parentTransform.destroyed) {
					go.transform.parentTransform = null;
				}
			}
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour) {
				behaviours.Add((MonoBehaviour)c);
			}
			if (c is Collider2D) {
				colliders.Add((Collider2D)c);
			}
			if (c is Rigidbody2D) {
				bodies.Add((Rigidbody2D)c);
			}
			if (c is Camera) {
				cameras.Add((Camera)c);
			}
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b.awoken) {
				b.awoken = true;
				Call(b, "Awake");
			}
		}

		internal static void AwakeHierarchy(GameObject go)
		{
			if (!go.activeSelf) {
				return;
			}
			foreach (Component c in go.components.ToArray()) {
				Awake(c);
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				AwakeHierarchy(child.gameObject);
			}
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				Type type = assembly.GetType("UnityEngine." + name) ?? assembly.GetType(name);
				if (type != null) {
					return type;
				}
			}
			return null;
		}

		// A method of the type or its bases, public or private, with that many parameters.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name), out found)) {
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length == parameters) {
						found = m;
						break;
					}
				}
			}
			methods[(type, name)] = found;
			return found;
		}

		private static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			if (m != null) {
				Invoke(m, b, null);
			}
		}

		internal static void SendMessage(GameObject go, string name, object argument)
		{
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && Running(b)) {
					MethodInfo m = FindMethod(b.GetType(), name, 1);
					if (m != null) {
						Invoke(m, b, new object[] { argument });
					}
				}
			}
		}

		private static void Invoke(MethodInfo m, object target, object[] arguments)
		{
			// As in Unity, an exception in a script is reported and the frame goes on.
			try {
				m.Invoke(target, arguments);
			} catch (TargetInvocationException e) {
				Output("error " + e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + target.GetType().Name + "." + m.Name);
				Console.Error.WriteLine(e.InnerException);
			}
		}

		// A copy of the object with its children and components, as Unity's Instantiate makes it:
		// references inside the copied hierarchy point at the copies.
		internal static GameObject Instantiate(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyHierarchy(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					foreach (FieldInfo f in CopiedFields(pair.Key.GetType())) {
						f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
					}
				}
			}
			if (copy.activeInHierarchy) {
				AwakeHierarchy(copy);
			}
			return copy;
		}

		private static GameObject CopyHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.layer = original.layer;
			copy.active = original.active;
			map[original] = copy;
			map[original.transform] = copy.transform;
			if (parent != null) {
				copy.transform.parentTransform = parent;
				parent.children.Add(copy.transform);
			}
			copy.transform.localPosition = parent != null ? original.transform.localPosition : original.transform.position;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.angle = original.transform.angle;
			foreach (Component c in original.components) {
				if (!(c is Transform)) {
					Component component = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.Attach(component);
					map[c] = component;
				}
			}
			foreach (Transform child in original.transform.children) {
				CopyHierarchy(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		// Unity copies what it serializes: the engine's own state, and the public fields of scripts.
		private static FieldInfo[] CopiedFields(Type type)
		{
			FieldInfo[] fields;
			if (!copiedFields.TryGetValue(type, out fields)) {
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != typeof(Component); t = t.BaseType) {
					if (t == typeof(MonoBehaviour)) {
						continue;
					}
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						// A public field is copied whatever its attributes, and a private script
						// field never is, even one marked SerializeField, which Unity does copy.
						if ((f.IsPublic || t.Assembly == typeof(Host).Assembly) && !f.IsInitOnly) {
							list.Add(f);
						}
					}
				}
				fields = list.ToArray();
				copiedFields[type] = fields;
			}
			return fields;
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if (o != null && map.TryGetValue(o, out mapped)) {
				return mapped;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) {
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) {
					copy.Add(Remap(item, map));
				}
				return copy;
			}
			// Arrays and generic lists are copied one level deep, and any other reference, such as
			// a plain class instance, stays shared with the original, whereas Unity clones
			// serializable class instances.
			return value;
		}
	}
}
