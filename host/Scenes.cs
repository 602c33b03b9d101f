// What the scene and prefab files would give, which are not written: each scene's root objects,
// and for the objects that the engine stand-in makes for empty fields, the components, array
// lengths, links and starting state that the game's code expects of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	public static class Scenes
	{
		public static readonly Dictionary<string, SceneObject[]> Roots = new Dictionary<string, SceneObject[]>
		{
			{ "Logo", new[] { new SceneObject("Logo", typeof(Logo)) } },
			{ "Title", new[] { new SceneObject("UICamera", typeof(Camera), typeof(UICamera)), new SceneObject("TitleScene", typeof(TitleScene)) } },
			{ "Game", new[] { new SceneObject("UICamera", typeof(Camera), typeof(UICamera)), new SceneObject("PhaseManager", typeof(PhaseManager)),
				new SceneObject("PhaseWorldmap", typeof(PhaseWorldmap)), new SceneObject("PhasePlay", typeof(PhasePlay)),
				new SceneObject("OutGameUI", typeof(OutGameUI)), new SceneObject("AreaManager", typeof(AreaManager)),
				new SceneObject("InGameUI", typeof(InGameUI)), new SceneObject("StageManager", typeof(StageManager)),
				new SceneObject("EventManager", typeof(EventManager)), new SceneObject("EffectManager", typeof(EffectManager)),
				new SceneObject("InputManager", typeof(InputManager)) } },
		};

		public static void Install()
		{
			EngineHost.SceneBuilder = name => EngineHost.CreateSceneObjects(Roots[name]);
			// Popups wait hidden in the scenes until they are shown.
			EngineHost.Inactive.Add("UIPopupPanel");
			EngineHost.BeforeAwake = Link;
			Title();
			Worldmap();
			Play();
		}

		static void Title()
		{
			EngineHost.ArrayLengths["Logo.logos"] = 1;
			EngineHost.ArrayLengths["TitleScene.m_cameras"] = 1;
			EngineHost.FieldComponents["PanelTitle.btnStart"] = new[] { typeof(InputAni), typeof(Animation) };
		}

		static void Worldmap()
		{
			EngineHost.ArrayLengths["PhaseManager.m_cameras"] = 1;
		}

		static void Play()
		{
		}

		// The links between a scene's roots that the scene file holds and the field filling can't make.
		static void Link(GameObject[] roots)
		{
			Func<string, GameObject> root = name => roots.FirstOrDefault(go => go.name == name);
			PhaseManager phases = roots.Select(go => go.GetComponent<PhaseManager>()).FirstOrDefault(c => c != null);
			if (phases == null)
				return;
			phases.phaseInfos = new[] {
				new PhaseManager.PhaseInfo { type = CommonDefine.Phase.Worldmap, phase = root("PhaseWorldmap").GetComponent<PhaseBase>() },
				new PhaseManager.PhaseInfo { type = CommonDefine.Phase.Play, phase = root("PhasePlay").GetComponent<PhaseBase>() },
			};
			Set(root("PhaseWorldmap").GetComponent<PhaseWorldmap>(), "objWorldmaps", new[] { root("OutGameUI"), root("AreaManager") });
			Set(root("PhasePlay").GetComponent<PhasePlay>(), "objGames", new[] { root("InGameUI"), root("StageManager") });
		}

		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
