// Stand-in for the Unity player's side of the engine: what the host program calls to build
// scenes, run frames and deliver input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class SceneObject
	{
		public string Name;
		public Type[] Components;
		public SceneObject(string name, params Type[] components) { Name = name; Components = components; }
	}

	public static class EngineHost
	{
		public static string RunFolder = "run";
		public static string DataFolder = "data";
		public static Action<string> SceneBuilder;
		public static Dictionary<string, int> ArrayLengths = new Dictionary<string, int>();
		public static Dictionary<string, string> HostMap = new Dictionary<string, string>();
		// What the scene and prefab files would give a filled field, keyed "TypeName.fieldName": more
		// components on its object, and whether the object starts inactive (a field, or a type name
		// for every field holding that type).
		public static Dictionary<string, Type[]> FieldComponents = new Dictionary<string, Type[]>();
		public static HashSet<string> Inactive = new HashSet<string>();
		// The fields ("TypeName.fieldName") that the scene or prefab leaves empty.
		public static HashSet<string> Empty = new HashSet<string>();
		// The fields ("TypeName.fieldName") that hold a prefab asset rather than a scene object.
		public static HashSet<string> Prefabs = new HashSet<string>();
		// The component of a prefab file named otherwise ("PanelPopupScratch" holds PanelPopupEventScrach).
		public static Dictionary<string, Type> PrefabTypes = new Dictionary<string, Type>();
		// Runs on a built scene's roots after their fields are filled and before Awake.
		public static Action<GameObject[]> BeforeAwake;
		// Runs on a prefab asset made for Resources.Load: the values its file would set.
		public static Action<GameObject> PrefabMade;
		public static bool QuitRequested;
		public static int PendingRequests { get { return WWW.s_pending; } }

		public static IEnumerable<GameObject> RootObjects { get { return Runtime.Roots(); } }
		public static GameObject[] CreateSceneObjects(params SceneObject[] roots) { return Runtime.CreateSceneObjects(roots); }
		public static void Frame(float deltaTime) { Runtime.Frame(deltaTime); }
		public static void SetMouse(Vector3 screenPosition, bool buttonDown) { Input.SetMouse(screenPosition, buttonDown); }
		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SendApplicationPause(bool paused) { Runtime.SendApplicationPause(paused); }
		// A new player run in the same process (tests); AfterReset lets the caller reset more.
		public static Action AfterReset;
		public static void Reset() { Runtime.Reset(); QuitRequested = false; if (AfterReset != null) AfterReset(); }

		internal static string Folder(string name)
		{
			string path = Path.GetFullPath(Path.Combine(RunFolder, name));
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
