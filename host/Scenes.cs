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
				new SceneObject("InputManager", typeof(InputManager)), new SceneObject("FadeProcess", typeof(FadeProcess)),
				new SceneObject("LocalPushManager", typeof(LocalPushManager)) } },
		};

		public static void Install()
		{
			EngineHost.SceneBuilder = name => EngineHost.CreateSceneObjects(Roots[name]);
			// Popups wait hidden in the scenes until they are shown.
			EngineHost.Inactive.Add("UIPopupPanel");
			// A checkbox tells the popup that its prefab names of a change: the mailbox's, the shop's,
			// the ranking's and the send popup's tabs.
			EngineHost.Empty.Add("UICheckbox.eventReceiver");
			EngineHost.PrefabMade = go =>
			{
				foreach (string[] tab in new[] { new[] { "PanelPopupMsgBox", "btnMsg", "OnMsgActivate" }, new[] { "PanelPopupMsgBox", "btnGift", "OnGiftActivate" },
					new[] { "PanelPopupShop", "btnCash", "OnCashActivate" }, new[] { "PanelPopupShop", "btnHeart", "OnHeartActivate" },
					new[] { "PanelPopupRanking", "btnNormal", "OnNormalActivate" }, new[] { "PanelPopupRanking", "btnEvent", "OnEventActivate" },
					new[] { "PanelPopupSend", "TabWholeFriend", "OnWholeFriendActivated" }, new[] { "PanelPopupSend", "TabGameFriend", "OnGameFriendActivated" } })
				{
					MonoBehaviour popup = go.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == tab[0]);
					if (popup == null)
						continue;
					UICheckbox box = (UICheckbox)popup.GetType().GetField(tab[1], BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
					box.eventReceiver = go;
					box.functionName = tab[2];
				}
			};
			EngineHost.BeforeAwake = Link;
			Title();
			Worldmap();
			Play();
			Account();
			Shop();
			Events();
			Social();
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
			// The effect pools that EffectManager.Start fills.
			Prefab("EffectManager.prefabRadialEffect", typeof(RadialStar));
			Prefab("EffectManager.prefabBombSmokeEffect", typeof(AniEffect));
			// A stage icon: the button's press animation, three stars.
			Prefab("AreaManager.prefabStageIcon", typeof(InputAni));
			EngineHost.ArrayLengths["StageIcon.aniObjs"] = 3;
			EngineHost.FieldComponents["StageIcon.aniObjs"] = new[] { typeof(UISprite) };
			EngineHost.Inactive.Add("StageIcon.aniObjs");
			EngineHost.Inactive.Add("StageIcon.EventScratch");
			// Where up to three friends stand on an icon, and where they spread to.
			EngineHost.ArrayLengths["StageIcon.friendDefaultPos"] = 3;
			EngineHost.ArrayLengths["StageIcon.friendSpreadPos"] = 3;
			// The map's drag input, on while OutGameInput is activated.
			EngineHost.FieldComponents["OutGameInput.objDragProcessor"] = new[] { typeof(DragProcessor) };
			EngineHost.Inactive.Add("OutGameInput.objDragProcessor");
			// The notice's web view corners, which the back key passes on its way to the exit popup.
			EngineHost.ArrayLengths["PanelPopupNotice.transRect"] = 2;
			EngineHost.Inactive.Add("PanelPopupNotice");
			// The ranking strip's places, hidden until filled.
			EngineHost.ArrayLengths["RankingUsers.rankingIcons"] = 3;
			EngineHost.Inactive.Add("RankingUsers.rankingIcons");
			// The world map popup: an area on the map and a row of the area list, each copied per area.
			EngineHost.Inactive.Add("PanelPopupWorldMap.m_WorldMapChildContent");
			EngineHost.FieldComponents["PanelPopupWorldMap.scroll.itemPrefab"] = new[] { typeof(WorldNavContent) };
			EngineHost.Inactive.Add("PanelPopupWorldMap.scroll.itemPrefab");
			// The avatars and the scratch chest on the map.
			Prefab("PlayerManager.prefabPlayer", typeof(Player));
			Prefab("PlayerManager.prefabFriend", typeof(Player));
			Prefab("PlayerManager.prefabTreasure", typeof(TreasureChest));
			EngineHost.Empty.Add("PlayerManager.mtreasurechest");
		}

		static void Account()
		{
			// The UI root, tagged as GlobalUI.Init looks for it, holds the message popups.
			Action<GameObject[]> link = EngineHost.BeforeAwake;
			EngineHost.BeforeAwake = roots =>
			{
				link(roots);
				foreach (GameObject go in roots.Where(go => go.name == "UICamera"))
					go.tag = "Respawn";
				// The like button sits in the Facebook menu's root, which hides once the page is liked.
				foreach (FacebookMenu menu in roots.SelectMany(go => go.GetComponentsInChildren<FacebookMenu>(true)))
					Field(menu, "btnFacebook").transform.parent = Field(menu, "objRoot").transform;
			};
			GameObject Field(object o, string name) => (GameObject)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
			// The option switches show their state with a sprite; the language popup checks one of five.
			foreach (string button in new[] { "btnBgm", "btnSe", "btnAlarm" })
				EngineHost.FieldComponents["PanelPopupOption." + button] = new[] { typeof(UISprite) };
			EngineHost.ArrayLengths["PanelPopupLanguege.m_sprCheck"] = 5;
			// The options' buttons are its drop targets; EnableUserGUI keeps support, unregistration and
			// the coupon hidden where they don't apply.
			EngineHost.PrefabMade += go =>
			{
				PanelPopupOption option = go.GetComponent<PanelPopupOption>();
				if (option == null)
					return;
				Set(option, "dropTargets", typeof(PanelPopupOption).GetFields().Where(f => f.Name.StartsWith("btn")).Select(f => (GameObject)f.GetValue(option)).ToList());
				Set(option, "dropTargetsControl", new List<GameObject> { option.btnCustomerCounsel, option.btnUnRegistration, option.btnCoupon });
			};
			// The coupon's input takes the tap that selects it.
			EngineHost.FieldComponents["PanelPopupCoupon.input"] = new[] { typeof(BoxCollider) };
			// PanelPopupReward.Show opens it only while it is hidden.
			EngineHost.Inactive.Add("PanelPopupReward");
			// The world map's found-account popup.
			EngineHost.PrefabTypes["PanelPopupdata"] = typeof(PanelPopupUserDataFound);
			EngineHost.Empty.Add("PanelPopupUserDataFound.m_titleScene");
		}

		static void Play()
		{
			// The ready popup: three stars, three goal lines.
			EngineHost.ArrayLengths["PanelPopupReady.objGainedStar"] = 3;
			EngineHost.FieldComponents["PanelPopupReady.objGainedStar"] = new[] { typeof(UISprite) };
			EngineHost.ArrayLengths["PanelPopupReady.goals"] = 3;
			// The stage's goal popup lists up to four goals; the result popup three it missed.
			EngineHost.ArrayLengths["PanelPopupStageGoal.goalItems"] = 4;
			EngineHost.ArrayLengths["PanelPopupStageResult.itemGoals"] = 3;
			EngineHost.Inactive.Add("GoalItem");
			// Scores show as digit sprites.
			EngineHost.ArrayLengths["CountDisplay.sprNums"] = 7;
			// The rate popup waits hidden until a result shows it.
			EngineHost.Inactive.Add("PanelPopupRate");
			// The result popup's three stars, each with its particles.
			EngineHost.ArrayLengths["PanelPopupSuccess.objStars"] = 3;
			EngineHost.FieldComponents["PanelPopupSuccess.objStars"] = new[] { typeof(UISprite) };
			EngineHost.ArrayLengths["PanelPopupSuccess.particles"] = 3;
			// PhasePlay sizes the third camera (the in-game one) from the second.
			EngineHost.ArrayLengths["PhaseManager.m_cameras"] = 3;
			// The board's pools: tiles and pieces with the colliders that clicks and the input's
			// raycasts find, the drag's lines.
			Prefab("FieldManager.prefabTile", typeof(Tile), typeof(BoxCollider));
			Prefab("ObjectManager.prefabPiece", typeof(Piece), typeof(SphereCollider));
			Prefab("ObjectManager.prefabPieceBomb", typeof(PieceBomb), typeof(SphereCollider));
			Prefab("ObjectManager.prefabPieceEnergy", typeof(PieceEnergy), typeof(SphereCollider));
			Prefab("ObjectManager.prefabQuestion", typeof(PieceQuestion), typeof(SphereCollider));
			Prefab("ObjectManager.prefabEnemy", typeof(Enemy));
			Prefab("ObjectManager.prefabEnemyFence", typeof(EnemyFence));
			Prefab("ObjectManager.prefabEnemyKey", typeof(EnemyKey));
			// The cut-ins whose prefab is named otherwise than their script.
			EngineHost.PrefabTypes["PanelCutinStepup"] = typeof(PanelCutinStepUp);
			foreach (string cutin in new[] { "PanelCutinShuffle", "PanelCutinComplete", "PanelCutinBonus", "PanelCutinFail" })
				EngineHost.PrefabTypes[cutin] = typeof(UIPopupCallbackPanel);
			// A cut-in goes out by itself once shown.
			EngineHost.PrefabMade += go =>
			{
				if (go.name.StartsWith("PanelCutin") && go.name != "PanelCutinFireCracker")
					go.GetComponent<UIPopupPanel>().isAutomaticallyOut = true;
				// The success popup drops in, then shows its stars; the options' buttons drop in.
				if (go.name == "PanelPopupSuccess" || go.name == "PanelPopupOption")
					typeof(UIPopupDropAniPanel).GetField("dropInAnimations", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go.GetComponent<UIPopupDropAniPanel>(), new[] { new AnimationClip() });
			};
			// How to play: four pictures, each with the Animation that Init looks up, the clips the arrows
			// play (0 and 4), arrows that turn off at either end.
			EngineHost.ArrayLengths["PanelPopupHowTo.objHowto"] = 4;
			EngineHost.FieldComponents["PanelPopupHowTo.objHowto"] = new[] { typeof(UISprite), typeof(Animation) };
			EngineHost.FieldComponents["PanelPopupHowTo.BtnLeft"] = EngineHost.FieldComponents["PanelPopupHowTo.BtnRight"] = new[] { typeof(BoxCollider), typeof(UISprite) };
			EngineHost.PrefabMade += go =>
			{
				PanelPopupHowTo howTo = go.GetComponent<PanelPopupHowTo>();
				if (howTo == null)
					return;
				Set(howTo, "m_ani", new Animation[4]);
				Set(howTo, "HowToAniClip", Enumerable.Range(0, 5).Select(i => new AnimationClip()).ToArray());
			};
			// The effects of a fired piece, by their kinds.
			EngineHost.ArrayLengths["EffectManager.prefabParticleCoin"] = 4;
			EngineHost.ArrayLengths["EffectManager.prefabParticleBills"] = 4;
			foreach (string effect in new[] { "prefabParticleCoin", "prefabParticleBills", "prefabParticleRock", "prefabParticleRock2", "prefabParticleGlass1", "prefabParticleGlass2", "prefabParticleGlass3" })
				Prefab("EffectManager." + effect, typeof(EffectParticle));
			Prefab("EffectManager.prefabExplosionEffect", typeof(ParticleEffect));
			Prefab("EffectManager.prefabParticleShutterSmoke", typeof(ParticleEffect));
			Prefab("EffectManager.prefabPersonEffect", typeof(PersonEffect));
			Prefab("EffectManager.prefabPieceFxEffect", typeof(PieceFxEffect));
			Prefab("EffectManager.prefabEnergyEffect", typeof(EnergyEffect));
			Prefab("EffectManager.prefabPersonBackEffect", typeof(AniEffect));
			Prefab("EffectManager.prefabBrickEffect", typeof(AniEffect));
			EngineHost.FieldComponents["InGameInput.objDragProcessor"] = new[] { typeof(DragProcessor) };
			Prefab("EventManager.prefabBullet", typeof(BulletEvent), typeof(SphereCollider));
			EngineHost.FieldComponents["BulletEvent.objTrail"] = new[] { typeof(UISprite) };
			Prefab("InGameInput.prefabLine", typeof(Line));
			Prefab("InGameInput.prefabBills", typeof(LineBills));
			// The tutorial popup waits hidden; it takes a tap where it shows no chain to drag, and one
			// on its item focus.
			EngineHost.Inactive.Add("PanelPopupTutorial");
			EngineHost.FieldComponents["PanelPopupTutorial"] = new[] { typeof(BoxCollider) };
			EngineHost.FieldComponents["PanelPopupTutorial.m_obItemFocus"] = new[] { typeof(BoxCollider) };
			EngineHost.FieldComponents["PanelPopupTutorial.indicator"] = new[] { typeof(UISprite) };
			// The object pool places the pieces on the stage's own field.
			Action<GameObject[]> link = EngineHost.BeforeAwake;
			EngineHost.BeforeAwake = roots =>
			{
				link(roots);
				Func<object, string, object> field = (o, name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
				foreach (StageManager stage in roots.Select(go => go.GetComponent<StageManager>()).Where(c => c != null))
				{
					FieldManager fields = (FieldManager)field(stage, "field_manager");
					((ObjectManager)field(stage, "object_manager")).field_Manager = fields;
					// The input's camera looks at the board from in front of it, as NGUI sets its cameras.
					((Camera)field(field(stage, "input_manager"), "gameCamera")).nearClipPlane = -10f;
					// A tile's collider covers it, so a bill's bullet flying over triggers it.
					((GameObject)field(fields, "prefabTile")).GetComponent<BoxCollider>().size = new Vector3(80f, 80f, 100f);
				}
				foreach (EventManager events in roots.Select(go => go.GetComponent<EventManager>()).Where(c => c != null))
					((GameObject)field(events, "prefabBullet")).GetComponent<SphereCollider>().radius = 10f;
				// The board's roots lie under NGUI's UIRoot, which scales pixels to the cameras' units.
				foreach (GameObject go in roots.Where(go => go.name == "StageManager" || go.name == "EventManager" || go.name == "EffectManager"))
					go.transform.localScale = Vector3.one * (2f / UnityEngine.Screen.height);
			};
		}

		// A prefab asset held by a field, with its components.
		static void Prefab(string field, params Type[] components)
		{
			EngineHost.FieldComponents[field] = components;
			EngineHost.Prefabs.Add(field);
		}

		static void Shop()
		{
			EngineHost.FieldComponents["PanelPopupShop.scroll.itemPrefab"] = new[] { typeof(CashItem) };
			EngineHost.Inactive.Add("PanelPopupShop.scroll.itemPrefab");
			EngineHost.FieldComponents["PanelPopupShop.btnHeart"] = new[] { typeof(BoxCollider) };
			EngineHost.FieldComponents["PanelPopupShop.btnShowVideoAds"] = new[] { typeof(BoxCollider) };
			// Each tab's widgets stand under its root, which UpdateList shows for that tab.
			EngineHost.PrefabMade += go =>
			{
				PanelPopupShop shop = go.GetComponent<PanelPopupShop>();
				if (shop == null)
					return;
				foreach (string name in new[] { "scroll", "objEventCash" })
					go.transform.Find(name).parent = Get<GameObject>(shop, "objCashRoot").transform;
				foreach (string name in new[] { "objHeartInfo", "btnAsk", "btnBuyHeart", "btnRequestFBFriend", "btnShowVideoAds", "labelHeartPrice", "labelHeartUpgrade",
					"m_labelHeartNum", "m_labelRemainHeartTime", "objMaxHeart", "objEventHeart" })
					go.transform.Find(name).parent = Get<GameObject>(shop, "objHeartRoot").transform;
			};
			EngineHost.ArrayLengths["PanelPopupItemDetail.items"] = 2;
			// The pre-game items (use_timing 1), the stage's items (6 to 10) and the six directions.
			EngineHost.ArrayLengths["PrepareItems.itemData"] = 5;
			EngineHost.FieldComponents["PreCashItem.objSocialPoint"] = new[] { typeof(UISprite) };
			EngineHost.ArrayLengths["InGameTop.items"] = 5;
			// An item's notice waits hidden until the item is used.
			EngineHost.Inactive.Add("InGameTop.itemNoti");
			EngineHost.ArrayLengths["PanelPopupSelectDirection.btnDirs"] = (int)Defines.Direction.MAX;
			EngineHost.FieldComponents["PanelPopupSelectDirection.btnDirs"] = new[] { typeof(BoxCollider) };
			EngineHost.BeforeAwake += roots =>
			{
				InGameTop top = roots.SelectMany(go => go.GetComponentsInChildren<InGameTop>(true)).FirstOrDefault();
				if (top != null)
				{
					InGameItem[] items = (InGameItem[])typeof(InGameTop).GetField("items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(top);
					for (int i = 0; i < items.Length; ++i)
						items[i].itemIdnr = 6 + i;
				}
			};
		}

		static void Events()
		{
			EngineHost.PrefabTypes["PanelPopupScratch"] = typeof(PanelPopupEventScrach);
			EngineHost.FieldComponents["PanelPopupMsgBox.scroll.itemPrefab"] = new[] { typeof(MsgboxMessageItem) };
			EngineHost.Inactive.Add("PanelPopupMsgBox.scroll.itemPrefab");
			// The mailbox's "No messages." shows with its empty list's object; the rewards popup's title
			// starts with its text.
			EngineHost.PrefabMade += go =>
			{
				if (go.name == "PanelPopupMsgBox")
					go.transform.Find("labelDefault").parent = go.transform.Find("objDefault");
				if (go.name == "PanelPopupReward")
					go.transform.Find("labetTitle").GetComponent<UILabel>().text = Localization.Localize("Popup_Reward_congratulation");
			};
			// The mail button's badge.
			EngineHost.FieldComponents["OutGameBottom.m_objMailNew"] = new[] { typeof(UISprite) };
			// The scratch cards' covers.
			EngineHost.FieldComponents["PanelPopupDailyScratch.Cover"] = new[] { typeof(BoxCollider), typeof(ScratchCard) };
			EngineHost.FieldComponents["PanelPopupEventScrach.Cover"] = new[] { typeof(BoxCollider), typeof(ScratchCard) };
			EngineHost.Inactive.Add("PanelPopupDailyScratch.itemImage");
			EngineHost.Inactive.Add("PanelPopupEventScrach.itemImage");
			// The billion rankings' rows, and the ready popup's two goals.
			EngineHost.FieldComponents["PanelPopupBillionRanking.scroll.itemPrefab"] = new[] { typeof(BillionRankingPlayerItem) };
			EngineHost.Inactive.Add("PanelPopupBillionRanking.scroll.itemPrefab");
			// An NPC's reward shows in its row's reward root, which hides once the NPC is beaten.
			EngineHost.PrefabMade += go =>
			{
				foreach (BillionRankingPlayerItem row in go.GetComponentsInChildren<BillionRankingPlayerItem>(true))
					Get<UILabel>(row, "labelRewardCount").transform.parent = Get<GameObject>(row, "objRewardRoot").transform;
			};
			EngineHost.FieldComponents["PanelPopupWeeklyRanking.scroll.itemPrefab"] = new[] { typeof(WeeklyRankingPlayerItem) };
			EngineHost.Inactive.Add("PanelPopupWeeklyRanking.scroll.itemPrefab");
			EngineHost.ArrayLengths["PanelPopupBillionReady.goals"] = 2;
			// GCMManager's push server is the game server stand-in, which speaks plain HTTP on this machine.
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (server != null)
				EngineHost.HostMap["push.example"] = new Uri(server).GetLeftPart(UriPartial.Authority);
		}

		// A scratch card as its prefab has it. The cover is on the "ScrachMove" layer, the size of its
		// texture (a unit a pixel) and deep enough for every popup layer, with rows of points to drag over
		// (L0 to R7, 32 apart). The popup gets the texture and a brush that clears the alpha; the prize's
		// picture lies under the cover and its name and text on the result panel.
		public class ScratchCard : MonoBehaviour
		{
			const int SIZE = 256;

			void Awake()
			{
				gameObject.layer = LayerMask.NameToLayer("ScrachMove");
				GetComponent<BoxCollider>().size = new Vector3(SIZE, SIZE, 4000f);
				for (int row = 0; row < 8; ++row)
				{
					foreach (int side in new[] { -1, 1 })
					{
						GameObject point = new GameObject((side < 0 ? "L" : "R") + row);
						point.transform.parent = transform;
						point.transform.localPosition = new Vector3(side * 112f, 112f - row * 32f, 0f);
					}
				}
				Transform root = transform.parent;
				root.Find("ItemSprite").parent = root.Find("itemImage");
				root.Find("ItemName_label").parent = root.Find("ItemResult");
				root.Find("ItemMenual_label").parent = root.Find("ItemResult");
				MonoBehaviour popup = root.GetComponents<MonoBehaviour>().First(c => c is PanelPopupDailyScratch || c is PanelPopupEventScrach);
				// The card's OK comes with its result.
				root.Find("btnSelect").parent = root.Find("ItemResult");
				Set(popup, "baseTex", new Texture2D(SIZE, SIZE));
				Set(popup, "BrushColor", Color.clear);
			}
		}

		static void Social()
		{
			// A stage icon's places for up to three friends.
			EngineHost.ArrayLengths["StageIcon.friendDefaultPos"] = 3;
			// The friend lists' rows.
			foreach (string list in new[] { "PanelPopupRanking", "PanelPopupSend", "PanelPopupChoking", "PanelPopupHelpFriend", "PanelPopupInvite" })
			{
				EngineHost.FieldComponents[list + ".scroll.itemPrefab"] = new[] { list == "PanelPopupRanking" ? typeof(RankingPlayerItem) : list == "PanelPopupInvite" ? typeof(InvitePlayerItem) : typeof(AskPlayerItem) };
				EngineHost.Inactive.Add(list + ".scroll.itemPrefab");
			}
			// The send and ask popups wait hidden: a detail or a ranking row fetches them only to send.
			EngineHost.Inactive.Add("PanelPopupSend");
			EngineHost.Inactive.Add("PanelPopupChoking");
			EngineHost.ArrayLengths["PanelPopupInvite.rewards"] = 4;
			EngineHost.ArrayLengths["PanelPopupUnlockAsk.helpers"] = 3;
			EngineHost.ArrayLengths["PanelPopupUnlock.helpers"] = 3;
			// A friend's detail: each timer shows its button once the wait is over, its countdown until
			// then. The timers stand in the friend's part, which the player's own detail hides, and show
			// while the friend is not blocked; the block's note, with its text, stands there too.
			EngineHost.FieldComponents["PanelPopupPlayerDetail.objDisableRoot"] = new[] { typeof(UILabel) };
			EngineHost.PrefabMade += go =>
			{
				PanelPopupPlayerDetail detail = go.GetComponent<PanelPopupPlayerDetail>();
				if (detail == null)
					return;
				Transform info = Get<GameObject>(detail, "objFriendInfoRoot").transform;
				List<GameObject> timers = new List<GameObject>();
				foreach (string name in new[] { "Ask", "Present" })
				{
					OnOffTimer timer = Get<OnOffTimer>(detail, "timer" + name);
					GameObject button = Get<GameObject>(detail, "btn" + name);
					button.transform.parent = timer.transform;
					timer.transform.parent = info;
					Set(timer, "objects", new[] { button, Get<UILabel>(timer, "labelTimer").gameObject });
					timers.Add(timer.gameObject);
				}
				GameObject disable = Get<GameObject>(detail, "objDisableRoot");
				disable.transform.parent = info;
				disable.GetComponent<UILabel>().text = Localization.Localize("Popup_KakaoMessage_Block");
				Set(detail, "objEnableRoots", timers.ToArray());
			};
		}

		// The links between a scene's roots that the scene file holds and the field filling can't make.
		static void Link(GameObject[] roots)
		{
			Func<string, GameObject> root = name => roots.FirstOrDefault(go => go.name == name);
			// The title's music, which starts the audio managers.
			if (root("TitleScene") != null)
				Set(root("TitleScene").GetComponent<TitleScene>(), "bgmClip", new AudioClip { name = "Title" });
			PhaseManager phases = roots.Select(go => go.GetComponent<PhaseManager>()).FirstOrDefault(c => c != null);
			if (phases == null)
				return;
			phases.phaseInfos = new[] {
				new PhaseManager.PhaseInfo { type = CommonDefine.Phase.Worldmap, phase = root("PhaseWorldmap").GetComponent<PhaseBase>() },
				new PhaseManager.PhaseInfo { type = CommonDefine.Phase.Play, phase = root("PhasePlay").GetComponent<PhaseBase>() },
			};
			// OutGameUI stays on in play: a failed stage's help request opens its friends popup.
			Set(root("PhaseWorldmap").GetComponent<PhaseWorldmap>(), "objWorldmaps", new[] { root("AreaManager") });
			Set(root("PhasePlay").GetComponent<PhasePlay>(), "objGames", new[] { root("InGameUI"), root("StageManager") });
			Set(root("FadeProcess").GetComponent<FadeProcess>(), "objSelf", root("FadeProcess"));
			// One ranking strip: the one the map's panel slides.
			OutGameUI outGame = root("OutGameUI").GetComponent<OutGameUI>();
			Set(outGame, "panelBottomStageRanking", ((PanelOutGameUI)outGame.GetPopupPanel(OutGameUI.PopupType.MainOutGame)).rankingUI);
			// The arrows' scratch icons show through their objects.
			StageMoveMenu move = root("OutGameUI").GetComponentsInChildren<StageMoveMenu>(true)[0];
			move.spriteScrathcPrev.transform.parent = move.ScrathcPrev.transform;
			move.spriteScrathcNext.transform.parent = move.ScrathcNext.transform;
		}

		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}

		static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
		}
	}
}
