// Stand-in for the Unity engine: the built-in components and assets. Camera, colliders and Physics
// really map, hit and trigger; audio, animation, particles and trails only hold their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// Orthographic: the camera looks along its local +z, orthographicSize is half the view height.
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 1f, fieldOfView = 60f, nearClipPlane = 0.3f;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }
		public Rect pixelRect { get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); } }
		public float aspect { get { return pixelWidth / pixelHeight; } }

		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				// Falls back to the first enabled camera when none is tagged MainCamera, unlike
				// Unity, whose Camera.main is then null.
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}
		public static Camera[] allCameras { get { return ((Camera[])FindObjectsOfType(typeof(Camera))).Where(c => c.enabled).ToArray(); } }

		/// <summary>
		/// Always maps orthographically, ignoring the orthographic flag and fieldOfView, unlike
		/// Unity, which projects with perspective when orthographic is false.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Rect r = pixelRect;
			return new Vector3(r.x + (q.x / (orthographicSize * aspect) + 1f) * 0.5f * r.width, r.y + (q.y / orthographicSize + 1f) * 0.5f * r.height, q.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Rect r = pixelRect;
			Vector3 q = new Vector3(((s.x - r.x) / r.width * 2f - 1f) * orthographicSize * aspect, ((s.y - r.y) / r.height * 2f - 1f) * orthographicSize, s.z);
			return transform.position + transform.rotation * q;
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			position.z = nearClipPlane;
			return new Ray(ScreenToWorldPoint(position), transform.forward);
		}
	}

	public struct Ray
	{
		Vector3 m_direction;
		public Vector3 origin;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_direction = direction.normalized; }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return origin + m_direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Vector2 textureCoord;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "GUI", "GUI3DBack", "GUI3DViewportBack", "GUI3DViewport", "ScrachMove" };
		int m_mask;
		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_mask = intVal }; }
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName); }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit h, distance))
					hits.Add(h);
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// Trigger messages, after each physics step: an enabled collider whose object has an
		// OnTriggerEnter gets it once for each enabled collider it comes to overlap (world bounds).
		static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<Type, bool> s_triggered = new Dictionary<Type, bool>();
		/// <summary>
		/// Ignores isTrigger and Rigidbody and never sends OnTriggerStay or OnTriggerExit. Unity
		/// instead needs one of the two colliders to be a trigger and one to have a Rigidbody, and
		/// it sends all three messages.
		/// </summary>
		internal static void SendTriggers()
		{
			Collider[] all = (Collider[])Object.FindObjectsOfType(typeof(Collider));
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			foreach (Collider a in all)
			{
				if (!a.gameObject.GetComponents<MonoBehaviour>().Any(m => HasTrigger(m.GetType())))
					continue;
				foreach (Collider b in all)
				{
					if (!a.enabled || !b.enabled || b.gameObject == a.gameObject || !Overlap(a.WorldBounds(), b.WorldBounds()))
						continue;
					touching.Add((a, b));
					if (!s_touching.Contains((a, b)))
						a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
				}
			}
			s_touching = touching;
		}
		static bool HasTrigger(Type t)
		{
			if (!s_triggered.TryGetValue(t, out bool has))
				s_triggered[t] = has = t.GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null;
			return has;
		}
		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 d = a.center - b.center, e = a.extents + b.extents;
			return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!HitTest(ray, out float t, out hitInfo.textureCoord) || t > maxDistance)
				return false;
			hitInfo.distance = t;
			hitInfo.point = ray.GetPoint(t);
			hitInfo.collider = this;
			return true;
		}
		internal virtual bool HitTest(Ray ray, out float t, out Vector2 uv) { t = 0f; uv = Vector2.zero; return false; }
		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;

		// Slab test in the box's local space; the parameter along the ray is the same in world space.
		internal override bool HitTest(Ray ray, out float t, out Vector2 uv)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformVector(ray.direction);
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			uv = Vector2.zero;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i])
						return false;
					continue;
				}
				float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			if (near > far || far < 0f)
				return false;
			t = Math.Max(near, 0f);
			Vector3 p = o + d * t;
			// Gives a box a coordinate from the hit point's local x and y across the box. Unity
			// fills textureCoord only for a MeshCollider and leaves it zero for other colliders.
			uv = new Vector2(size.x != 0f ? (p.x - min.x) / size.x : 0f, size.y != 0f ? (p.y - min.y) / size.y : 0f);
			return true;
		}
		internal override Bounds WorldBounds()
		{
			Vector3 e = Vector3.Scale(size, transform.lossyScale);
			return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(e.x), Math.Abs(e.y), Math.Abs(e.z)));
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override bool HitTest(Ray ray, out float t, out Vector2 uv)
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center), oc = ray.origin - c;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			float b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
			uv = Vector2.zero;
			t = disc < 0f ? -1f : -b - (float)Math.Sqrt(disc);
			if (t < 0f && disc >= 0f)
				t = oc.sqrMagnitude <= r * r ? 0f : -1f;
			return t >= 0f;
		}
		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
		}
	}

	public class Rigidbody : Component { }

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
	}

	public class Renderer : Component { }

	public class TrailRenderer : Renderer { }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length;
	}

	// Plays for the clip's length of scaled time; an unknown name is a state of length 0.
	public class AnimationState
	{
		internal float m_start;
		internal bool m_playing;
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time { get { return m_playing ? (Time.time - m_start) * speed : 0f; } set { m_start = Time.time - (speed != 0f ? value / speed : 0f); } }
		public bool enabled { get { return m_playing && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length); } set { m_playing = value; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		internal override void OnCloned() { m_states = m_states.Values.ToDictionary(s => s.name, s => new AnimationState { name = s.name, clip = s.clip, speed = s.speed, wrapMode = s.wrapMode }); }

		public AnimationState this[string name]
		{
			get
			{
				// A clip name that a prefab would give and none does: the unnamed clip.
				name = name ?? "";
				if (!m_states.TryGetValue(name, out AnimationState s))
					m_states[name] = s = new AnimationState { name = name, clip = clip != null && clip.name == name ? clip : null, wrapMode = wrapMode };
				return s;
			}
		}
		public void AddClip(AnimationClip clip, string newName) { this[newName].clip = clip; }
		public AnimationClip GetClip(string name) { return m_states.TryGetValue(name, out AnimationState s) ? s.clip : null; }
		public bool Play() { return clip != null ? Play(clip.name) : false; }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		/// <summary>
		/// Returns true and plays an unknown name as an empty state, unlike Unity, which returns
		/// false when the animation has no such clip.
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			Stop();
			AnimationState s = this[animation];
			s.m_playing = true;
			s.time = 0f;
			return true;
		}
		public void Stop() { foreach (AnimationState s in m_states.Values) s.m_playing = false; }
		public void Rewind() { foreach (AnimationState s in m_states.Values) s.time = 0f; }
		public bool IsPlaying(string name) { return m_states.TryGetValue(name, out AnimationState s) && s.enabled; }
		public bool isPlaying { get { return m_states.Values.Any(s => s.enabled); } }
		public IEnumerator GetEnumerator() { return m_states.Values.ToList().GetEnumerator(); }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Always 0 here, unlike Unity's real clip length, so a clip that does not loop stops
		/// counting as playing at once.
		/// </summary>
		public float length { get { return 0f; } }
	}

	// Playing lasts the clip's length (0 here) unless it loops.
	public class AudioSource : Behaviour
	{
		float m_start;
		bool m_playing;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public bool isPlaying { get { return m_playing && (loop || clip != null && Time.time - m_start < clip.length); } }
		public void Play() { m_playing = clip != null; m_start = Time.time; }
		public void Stop() { m_playing = false; }
		public void Pause() { m_playing = false; }
	}

	public class AudioListener : Behaviour
	{
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool enableEmission = true;
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
		public void Emit(int count) { }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class Font : Object
	{
		public Action textureRebuildCallback;
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	// Keeps its size and pixels (row 0 at the bottom). LoadImage reads only the size from a PNG or
	// JPEG header; EncodeToPNG writes a real PNG of the pixels.
	public class Texture2D : Texture
	{
		int m_width, m_height;
		Color[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }

		public override int width { get { return m_width; } set { } }
		public override int height { get { return m_height; } set { } }
		public bool Resize(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
			return true;
		}
		public Color GetPixel(int x, int y) { return m_pixels[Mathf.Clamp(y, 0, m_height - 1) * m_width + Mathf.Clamp(x, 0, m_width - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color; }
		public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					block[j * blockWidth + i] = GetPixel(x + i, y + j);
			return block;
		}
		public void SetPixels(Color[] colors) { SetPixels(0, 0, m_width, m_height, colors, 0); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24)
				return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				Resize(BigEndian(data, 16, 4), BigEndian(data, 20, 4));
				return true;
			}
			for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
				if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xCF && data[i + 1] != 0xC4 && data[i + 1] != 0xC8 && data[i + 1] != 0xCC)
				{
					Resize(BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
					return true;
				}
			return false;
		}
		static int BigEndian(byte[] d, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = v << 8 | d[at + i]; return v; }

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = m_height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < m_width; x++)
					{
						Color c = m_pixels[y * m_width + x];
						foreach (float f in new[] { c.r, c.g, c.b, c.a })
							z.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f));
					}
				}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			Chunk(png, "IHDR", Be(m_width).Concat(Be(m_height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte[] Be(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(Be(data.Length), 0, 4);
			s.Write(body, 0, body.Length);
			s.Write(Be((int)~crc), 0, 4);
		}
	}
}
