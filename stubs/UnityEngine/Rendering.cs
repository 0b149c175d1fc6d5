// Stand-in for Unity (UnityEngine): rendering state only. Nothing is drawn: renderers, sprites, text
// and cameras keep what the scripts set, so the host can list what a player would see.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);

		public override Bounds bounds
		{
			get
			{
				if (sprite == null) {
					return base.bounds;
				}
				Vector3 s = transform.localScale;
				return new Bounds(transform.position, new Vector3(sprite.bounds.size.x * Mathf.Abs(s.x), sprite.bounds.size.y * Mathf.Abs(s.y), 0));
			}
		}
	}

	// Draws the TextMesh beside it: its width grows with the text.
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				TextMesh text = GetComponent<TextMesh>();
				float width = text != null && text.text != null ? text.text.Length * 0.06f : 0;
				return new Bounds(transform.position, new Vector3(width, text != null ? 0.1f : 0, 0));
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = new Color(1, 1, 1, 1);
	}

	public enum FilterMode
	{
		Point,
		Bilinear
	}

	public class Texture2D : Object
	{
		public int width;
		public int height;
		public FilterMode filterMode = FilterMode.Bilinear;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Bounds bounds { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite sprite = new Sprite();
			sprite.name = "sprite";
			// The texture and pivot are ignored, so the bounds are always centred on the pivot,
			// whereas Unity offsets them by the pivot.
			sprite.bounds = new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
			return sprite;
		}
	}

	// Records what it plays: the name of the last state, and one output line each time.
	public class Animator : Behaviour
	{
		private static Dictionary<int, string> names = new Dictionary<int, string>();

		public string playing;

		public static int StringToHash(string name)
		{
			// string.GetHashCode can change from one run to the next on .NET, whereas Unity gives
			// a name the same hash every time.
			int hash = name.GetHashCode();
			names[hash] = name;
			return hash;
		}

		public void Play(int stateNameHash)
		{
			playing = names[stateNameHash];
			Host.Output("animation " + playing);
		}

		public void Rebind()
		{
			playing = null;
		}

		public void StopPlayback()
		{
			playing = null;
		}
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5;
		public Color backgroundColor;

		// The camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Host.cameras) {
					if (c && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy) {
						return c;
					}
				}
				return null;
			}
		}

		private float UnitsPerPixel()
		{
			return orthographicSize * 2f / Screen.height;
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel(), c.y + (p.y - Screen.height / 2f) * UnitsPerPixel(), p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel() + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel() + Screen.height / 2f, p.z - c.z);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 480 by 320, whereas Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 480; } }
		public static int height { get { return 320; } }
	}
}
