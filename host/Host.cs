// The host example: plays the Unity player's part and no more. It builds the scene the game asks
// for from a short table of root components, runs frames, delivers typed input and prints what the
// screen shows. No game logic lives here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace GameHost
{
	public class Host
	{
		public const float FrameTime = 1f / 30f;

		public Host(string runFolder, string dataFolder)
		{
			EngineHost.RunFolder = runFolder;
			EngineHost.DataFolder = dataFolder;
			Scenes.Install();
		}

		public void Start()
		{
			EngineHost.SceneBuilder("Logo");
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count && !EngineHost.QuitRequested; ++i)
			{
				// Frames wait for the HTTP requests in flight, as a real player's frames would pass
				// in real time while the reply travels.
				for (int waited = 0; EngineHost.PendingRequests > 0 && waited < 10000; waited += 5)
					System.Threading.Thread.Sleep(5);
				EngineHost.Frame(FrameTime);
			}
		}

		public void Wait(float seconds)
		{
			Frames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime)));
		}

		// One typed command; returns what it prints.
		public string Execute(string line)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return "";
			switch (words[0])
			{
			case "click":
				Click(Find(words[1]));
				return "";
			case "drag":
				Drag(words.Skip(1).Select(Find).ToArray());
				return "";
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				EngineHost.SetKey(key, true);
				Frames(1);
				EngineHost.SetKey(key, false);
				Frames(1);
				return "";
			case "type":
				UICamera.Notify(Find(words[1]), "OnInput", string.Join(" ", words.Skip(2)));
				Frames(1);
				return "";
			case "wait":
				Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				return "";
			case "frames":
				Frames(int.Parse(words[1]));
				return "";
			case "pause":
				EngineHost.SendApplicationPause(words.Length < 2 || words[1] != "off");
				Frames(1);
				return "";
			case "screen":
				return Screen();
			default:
				return "unknown command: " + words[0] + "\n";
			}
		}

		public GameObject Find(string path)
		{
			string[] names = path.Split('/');
			IEnumerable<GameObject> level = EngineHost.RootObjects;
			GameObject found = null;
			foreach (string name in names)
			{
				found = level.Where(go => go != null && go.activeInHierarchy && go.name == name).FirstOrDefault();
				if (found == null)
					throw new ArgumentException("no active object at " + path);
				level = Children(found);
			}
			return found;
		}

		static IEnumerable<GameObject> Children(GameObject go)
		{
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; ++i)
				yield return t.GetChild(i).gameObject;
		}

		// A click as UICamera sends it: press, release, click, on the object under the pointer. As a
		// UICamera, it reaches no object whose collider is off or whose layer the cameras don't take.
		void Click(GameObject go)
		{
			Collider collider = go.GetComponent<Collider>();
			bool taken = UnityEngine.Object.FindObjectsOfType<UICamera>().Any(c => c.enabled && (c.eventReceiverMask & (1 << go.layer)) != 0);
			if ((collider != null && !collider.enabled) || !taken)
				return;
			UICamera.hoveredObject = go;
			UICamera.Notify(go, "OnPress", true);
			UICamera.Notify(go, "OnPress", false);
			UICamera.Notify(go, "OnClick", null);
			Wait(0.25f);
		}

		// The pointer goes down on the first object, moves over the others and is released.
		void Drag(GameObject[] path)
		{
			for (int i = 0; i < path.Length; ++i)
			{
				Camera cam = CameraOf(path[i]);
				Vector3 pos = cam != null ? cam.WorldToScreenPoint(path[i].transform.position) : path[i].transform.position;
				EngineHost.SetMouse(pos, true);
				Frames(2);
			}
			EngineHost.SetMouse(Input.mousePosition, false);
			Frames(2);
		}

		static Camera CameraOf(GameObject go)
		{
			Camera best = null;
			foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
			{
				if ((cam.cullingMask & (1 << go.layer)) != 0)
					return cam;
				best = best ?? cam;
			}
			return best;
		}

		// The active objects, one a line, indented by depth, with each label's text and sprite's name.
		public string Screen()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in EngineHost.RootObjects.ToList())
				Print(sb, root, 0);
			return sb.ToString();
		}

		static void Print(StringBuilder sb, GameObject go, int depth)
		{
			if (go == null || !go.activeSelf)
				return;
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (UILabel label in go.GetComponents<UILabel>())
				sb.Append(" [label \"").Append((label.text ?? "").Replace("\n", "\\n")).Append("\"]");
			foreach (UISprite sprite in go.GetComponents<UISprite>())
				sb.Append(" [sprite ").Append(sprite.spriteName).Append(']');
			sb.Append('\n');
			foreach (GameObject child in Children(go))
				Print(sb, child, depth + 1);
		}
	}
}
