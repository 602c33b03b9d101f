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
				Drag(words.Skip(1).ToArray());
				return "";
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				// A tap, as of a phone's back key: down and up within one frame.
				EngineHost.SetKey(key, true);
				EngineHost.SetKey(key, false);
				Frames(2);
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
				found = level.Where(go => go != null && go.activeInHierarchy && PathName(go) == name).FirstOrDefault();
				if (found == null)
					throw new ArgumentException("no active object at " + path);
				level = Children(found);
			}
			return found;
		}

		// The name in a path: the second and later active objects of one name among their siblings get "#n".
		static string PathName(GameObject go)
		{
			Transform parent = go.transform.parent;
			IEnumerable<GameObject> siblings = parent != null ? Children(parent.gameObject) : EngineHost.RootObjects;
			int n = siblings.Where(s => s.activeSelf && s.name == go.name).TakeWhile(s => s != go).Count() + 1;
			return n > 1 ? go.name + "#" + n : go.name;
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

		// The pointer goes down on the first point, moves over the others and is released. A point is
		// an object's PATH, or "x,y" in screen pixels over no object (the map).
		void Drag(string[] points)
		{
			try
			{
				foreach (string point in points)
				{
					string[] xy = point.Split(',');
					GameObject go = xy.Length == 2 ? null : Find(point);
					Camera cam = go != null ? CameraOf(go) : null;
					Vector3 pos = go == null ? new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0f)
						: cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
					UICamera.hoveredObject = go;
					EngineHost.SetMouse(pos, true);
					Frames(2);
				}
			}
			finally
			{
				// A point gone midway still ends the drag.
				EngineHost.SetMouse(Input.mousePosition, false);
				Frames(2);
			}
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
			if (go == null || !go.activeSelf || !Shows(go))
				return;
			sb.Append(' ', depth * 2).Append(PathName(go));
			foreach (UILabel label in go.GetComponents<UILabel>())
				sb.Append(" [label \"").Append((label.text ?? "").Replace("\n", "\\n")).Append("\"]");
			foreach (UISprite sprite in go.GetComponents<UISprite>())
				sb.Append(" [sprite ").Append(sprite.spriteName).Append(']');
			foreach (Camera cam in go.GetComponents<Camera>())
				sb.Append(string.Format(CultureInfo.InvariantCulture, " [camera at {0:0},{1:0}]", cam.transform.position.x, cam.transform.position.y));
			// Where on the screen a piece to drag over stands.
			foreach (SphereCollider sphere in go.GetComponents<SphereCollider>())
			{
				Vector3 at = CameraOf(go).WorldToScreenPoint(sphere.transform.position);
				sb.Append(string.Format(CultureInfo.InvariantCulture, " [at {0:0},{1:0}]", at.x, at.y));
			}
			sb.Append('\n');
			foreach (GameObject child in Children(go))
				Print(sb, child, depth + 1);
		}

		// Whether the object or an active one below it shows a widget or takes a click.
		static bool Shows(GameObject go)
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is UIWidget || c is Collider || c is UIEventListener || c is Camera)
					return true;
				if (c is MonoBehaviour && (c.GetType().GetMethod("OnClick", Members) != null || c.GetType().GetMethod("OnPress", Members) != null))
					return true;
			}
			return Children(go).Any(child => child.activeSelf && Shows(child));
		}

		const System.Reflection.BindingFlags Members = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
	}
}
