// Stand-in for Unity (UnityEngine): objects, game objects, components, behaviours and transforms.
// The lifecycle (Awake, Start, Update, coroutines) is run by Host, as Unity's player would.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// Like Unity: a destroyed object tests as false and equals null.
		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aLive = a;
			bool bLive = b;
			if (!aLive || !bLive) {
				return !aLive && !bLive;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied here, and any other object throws
			// InvalidCastException, whereas Unity also clones components and assets.
			return Host.Instantiate((GameObject)original);
		}

		public static void Destroy(Object obj)
		{
			if (obj) {
				Host.destroyQueue.Add(obj);
			}
		}

		/// <summary>
		/// A component passed here throws InvalidCastException, whereas Unity keeps that
		/// component's whole game object.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target).kept = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool kept;
		internal bool asset;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Host.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy); }
		}

		internal bool isAsset
		{
			get { return asset || (transform.parentTransform != null && transform.parentTransform.gameObject.isAsset); }
		}

		/// <summary>
		/// Activation runs only Awake, and OnEnable and OnDisable are never called, although Unity
		/// sends them.
		/// </summary>
		public void SetActive(bool value)
		{
			if (active == value) {
				return;
			}
			active = value;
			if (value && activeInHierarchy && !isAsset) {
				Host.AwakeHierarchy(this);
			}
		}

		internal void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			Host.Register(component);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			return AddComponent(Host.FindType(className));
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			if (activeInHierarchy && !isAsset) {
				Host.Awake(component);
			}
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		/// <summary>
		/// A tag that is not defined gives an empty array, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Host.objects) {
				if (!go.destroyed && go.tag == tag && go.activeInHierarchy && !go.isAsset) {
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider2D collider2D { get { return gameObject.collider2D; } }
		public Rigidbody2D rigidbody2D { get { return gameObject.rigidbody2D; } }
		public Camera camera { get { return gameObject.camera; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(this, routine);
			if (coroutine.Step()) {
				Host.coroutines.Add(coroutine);
			}
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			System.Reflection.MethodInfo method = Host.FindMethod(GetType(), methodName, 0);
			return StartCoroutine((IEnumerator)method.Invoke(this, null));
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		private IEnumerator routine;
		private float resumeTime;
		private AsyncOperation waitingFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready()
		{
			return Time.time >= resumeTime && (waitingFor == null || waitingFor.isDone);
		}

		// Runs to the next yield; false once the routine has ended.
		internal bool Step()
		{
			if (!routine.MoveNext()) {
				return false;
			}
			// Only a WaitForSeconds or an AsyncOperation makes the routine wait, so a yielded
			// Coroutine resumes the caller on the next frame rather than when it ends, as Unity
			// would.
			waitingFor = routine.Current as AsyncOperation;
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			resumeTime = wait != null ? Time.time + wait.seconds : 0;
			return true;
		}
	}

	// A translation-only hierarchy: a child's position is its parent's plus its local position.
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		private Vector3 local;
		private Vector3 scale = new Vector3(1, 1, 1);
		internal float angle;

		public Vector3 position
		{
			get { return parentTransform == null ? local : parentTransform.position + local; }
			set { local = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Vector3 localPosition
		{
			get { return local; }
			set { local = value; }
		}

		public Vector3 localScale
		{
			get { return scale; }
			set { scale = value; }
		}

		public Vector3 eulerAngles
		{
			get { return new Vector3(0, 0, ((angle % 360) + 360) % 360); }
			set { angle = value.z; }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = world;
			}
		}

		/// <summary>
		/// Only the z angle changes, whereas Unity rotates about all three axes.
		/// </summary>
		public void Rotate(Vector3 eulers)
		{
			angle += eulers.z;
		}
	}
}
