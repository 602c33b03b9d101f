// Stand-in for the Unity engine: Time, Input, Screen, Application, PlayerPrefs, Resources, Debug,
// SystemInfo, scene loading and the coroutine yields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float s_delta, s_time, s_unscaledDelta, s_real;
		static int s_frame;
		internal static bool s_inFixed;

		public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_delta; } }
		public static float time { get { return s_time; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float unscaledDeltaTime { get { return s_unscaledDelta; } }
		public static float realtimeSinceStartup { get { return s_real; } }
		public static int frameCount { get { return s_frame; } }

		internal static void Advance(float dt)
		{
			s_frame++;
			s_unscaledDelta = dt;
			s_real += dt;
			s_delta = dt * timeScale;
			s_time += s_delta;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	// Input as the host sets it; the Down/Up edges hold for the one frame after the change.
	public static class Input
	{
		static Vector3 s_mouse;
		static bool s_button, s_pendDown, s_down;
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_pendKeyDown = new HashSet<KeyCode>(), s_pendKeyUp = new HashSet<KeyCode>();
		static KeyCode[] s_keyDown = new KeyCode[0], s_keyUp = new KeyCode[0];

		public static Vector3 mousePosition { get { return s_mouse; } }
		/// <summary>
		/// Only button 0 is tracked, so GetMouseButton and GetMouseButtonDown give false for every
		/// other button in this stub, unlike Unity, which also reports the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_button; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetKeyDown(KeyCode key) { return Array.IndexOf(s_keyDown, key) >= 0; }
		public static bool GetKeyUp(KeyCode key) { return Array.IndexOf(s_keyUp, key) >= 0; }
		/// <summary>
		/// touchCount is always 0 and GetTouch returns an empty Touch for any index, so no touch
		/// input ever arrives in this stub, unlike Unity on a touch device.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return new Touch(); }

		internal static void SetMouse(Vector3 position, bool down)
		{
			s_mouse = position;
			s_pendDown |= down && !s_button;
			s_button = down;
		}
		internal static void SetKey(KeyCode key, bool down)
		{
			if (down && s_keys.Add(key))
				s_pendKeyDown.Add(key);
			else if (!down && s_keys.Remove(key))
				s_pendKeyUp.Add(key);
		}
		internal static void BeginFrame()
		{
			s_down = s_pendDown;
			s_pendDown = false;
			s_keyDown = s_pendKeyDown.ToArray();
			s_keyUp = s_pendKeyUp.ToArray();
			s_pendKeyDown.Clear();
			s_pendKeyUp.Clear();
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Width, height and dpi are fixed at 640, 960 and 320 in this stub, whereas Unity reports
		/// the real screen.
		/// </summary>
		public static int width { get; } = 640;
		public static int height { get; } = 960;
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed strings in this stub; Unity reports the actual device and operating system.
		/// </summary>
		public static string deviceModel { get { return "Stand-in"; } }
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
		public static string operatingSystem { get { return "Linux"; } }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		internal static string s_loadedLevelName = "";

		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static void LoadLevel(string name) { Runtime.s_pendingLevel = name; Runtime.s_pendingOp = null; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			Runtime.s_pendingLevel = name;
			return Runtime.s_pendingOp = new AsyncOperation();
		}
		/// <summary>
		/// Only logs the address in this stub, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { EngineHost.QuitRequested = true; }
		public static string dataPath { get { return EngineHost.Folder("data"); } }
		public static string persistentDataPath { get { return EngineHost.Folder("persistent"); } }
		public static string temporaryCachePath { get { return EngineHost.Folder("cache"); } }
		/// <summary>
		/// Always LinuxPlayer and English in this stub, whatever the machine, unlike Unity, which
		/// reports the running platform and the user's language.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
	}

	namespace SceneManagement
	{
		public struct Scene
		{
			public string name { get { return Application.loadedLevelName; } }
		}

		public static class SceneManager
		{
			public static Scene GetActiveScene() { return new Scene(); }
		}
	}

	// Kept in RunFolder/PlayerPrefs.json, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values == null)
				{
					string path = File();
					s_values = System.IO.File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return s_values;
			}
		}
		static string File() { return Path.Combine(EngineHost.Folder(""), "PlayerPrefs.json"); }
		internal static void Forget() { s_values = null; }
		static string Get(string key, char type) { return Values.TryGetValue(key, out string v) && v[0] == type ? v.Substring(1) : null; }
		static void Set(string key, char type, string value)
		{
			Values[key] = type + value;
			Save();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v != null ? int.Parse(v) : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString()); }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void Save() { System.IO.File.WriteAllText(File(), JsonSerializer.Serialize(Values)); }
	}

	// Reads DataFolder/Resources: text files as TextAsset, images as Texture2D, sounds as AudioClip;
	// a prefab (a .prefab file or no file at all) is an object holding the script named like it.
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!s_cache.TryGetValue(path, out Object o) || !o)
				s_cache[path] = o = LoadFile(path);
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		public static Object[] FindObjectsOfTypeAll(Type type) { return Runtime.Find(type, true); }
		/// <summary>
		/// Empty body, so nothing is unloaded and the Resources cache keeps the object, unlike
		/// Unity, which unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		static Object LoadFile(string path)
		{
			string[] parts = path.Split('/');
			string cur = Path.Combine(EngineHost.DataFolder ?? "", "Resources");
			for (int i = 0; i < parts.Length - 1 && cur != null; i++)
				cur = Directory.Exists(cur) ? Directory.GetDirectories(cur).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
			string name = parts[parts.Length - 1];
			string file = cur != null && Directory.Exists(cur) ? Directory.GetFiles(cur).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
			string ext = file != null ? Path.GetExtension(file).ToLowerInvariant() : ".prefab";
			Object o;
			switch (ext)
			{
			case ".prefab": return Runtime.MakePrefab(name);
			case ".png": case ".jpg": case ".jpeg":
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(file));
				o = tex;
				break;
			// The sound file is never read, so the clip holds no audio, unlike Unity, where a
			// loaded clip carries the file's sound data.
			case ".wav": case ".ogg": case ".mp3": o = new AudioClip(); break;
			default: o = new TextAsset(File.ReadAllBytes(file)); break;
			}
			o.name = name;
			return o;
		}
	}

	// Writes to the standard error stream, so the host's own output stays apart.
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal string m_name;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_due;
		internal int m_frame;
		internal bool m_done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		internal float m_progress;
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_progress; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset() { m_bytes = new byte[0]; }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true).ReadToEnd(); } }
		public override string ToString() { return text; }
	}

	// An asset bundle is a zip of the named files; each entry loads as a TextAsset.
	public class AssetBundle : Object
	{
		System.IO.Compression.ZipArchive m_zip;

		public static AssetBundle CreateFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle { m_zip = System.IO.Compression.ZipFile.OpenRead(path), name = Path.GetFileName(path) } : null;
		}
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			System.IO.Compression.ZipArchiveEntry e = m_zip.Entries.FirstOrDefault(x => x.Name == name) ?? m_zip.Entries.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x.Name) == name);
			if (e == null)
				return null;
			MemoryStream ms = new MemoryStream();
			using (Stream s = e.Open())
				s.CopyTo(ms);
			TextAsset t = new TextAsset(ms.ToArray()) { name = Path.GetFileNameWithoutExtension(e.Name) };
			return type.IsInstanceOfType(t) ? t : null;
		}
		public void Unload(bool unloadAllLoadedObjects) { m_zip.Dispose(); }
	}
}
