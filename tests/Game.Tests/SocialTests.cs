using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SocialTests
	{
		/// <summary>
		/// Popups are instantiated under this transform, so each popup path is this prefix plus the
		/// popup's clone name.
		/// </summary>
		const string POPUPS = "OutGameUI/m_outGameTransform/";

		/// <summary>
		/// host.Find throws ArgumentException for a path that isn't in the scene, and the
		/// Assert.Throws checks below rely on that to prove a popup or row is absent.
		/// </summary>
		static string Text(Host host, string path)
		{
			return host.Find(path).GetComponent<UILabel>().text;
		}

		[Fact]
		public void PayingAtTheLockStageOpensItAndTheMapGoesOnPastIt()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				AccountManager account = AccountManager.Instance;
				// The player stands at the lock stage closing area 0.
				account.MainPlayer.prevStageNum.Value = 7;
				StageIcon icon = host.Find("AreaManager/panelStage/prefabStageIcon(Clone)#8").GetComponent<StageIcon>();
				// Writing the private mSelectedIcon by reflection stands in for tapping that icon,
				// so ProcessUnlock and ProcessUnlockResult act on it.
				typeof(AreaManager).GetField("mSelectedIcon", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AreaManager.Instance, icon);
				// The cash before the unlock is kept so the charge can be measured exactly
				// afterwards.
				int cash = account.MainPlayer.cash.Value;

				AreaManager.Instance.ProcessUnlock();
				// The popup only exists after a frame of waiting.
				host.Wait(1);
				Assert.Equal(Localization.Localize("Stage_Lock_Day"), Text(host, POPUPS + "PanelPopupUnlockAsk(Clone)/m_labelTimeDays"));
				Assert.Equal("02", Text(host, POPUPS + "PanelPopupUnlockAsk(Clone)/m_labelTime1"));

				AreaManager.Instance.ProcessUnlockResult();
				host.Wait(1);
				// The unlock charges the price of popup shop entry 0; with 100 cash and a price of
				// 30, 70 must remain.
				Assert.Equal(cash - InfoManager.Instance.GetPopupShopData(0).item_price, account.MainPlayer.cash.Value);
				host.Execute("click " + POPUPS + "PanelPopupUnlock(Clone)/btnNext");
				host.Execute("click " + POPUPS + "PanelPopupUnlockResult(Clone)/btnNext");
				host.Wait(2);
				// Both result popups must be clicked through before the stage is opened: then
				// stage 8 holds one star and the target moves to stage 9.
				Assert.Equal(1, account.GetGainedStar(8, false));
				Assert.Equal(9, account.TargetStageID);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void RankingListsFriendsAndNpcsByTheirLastStageWithThePlayersOwnRank()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				AccountManager account = AccountManager.Instance;
				account.MainPlayer.prevStageNum.Value = 7;
				// Each tuple is UID, name and last stage.
				foreach (var friend in new[] { ("2", "Ann", 5), ("3", "Bob", 4) })
				{
					Defines.PlayerInfo info = new Defines.PlayerInfo { UID = friend.Item1, name = friend.Item2, isRegistered = true, staminaOnOff = true };
					info.prevStageNum.Value = friend.Item3;
					account.listFriends.Add(info);
				}

				AreaManager.Instance.ProcessRanking(true);
				host.Wait(1);
				// The NPC table's friends stand at 3, 6 and 11.
				string[] names = Enumerable.Range(0, 5).Select(i => Text(host, POPUPS + "PanelPopupRanking(Clone)/scroll/" + i + "/labelName")).ToArray();
				Assert.Equal(new[] { Localization.Localize("NPC_CodeName_9003"), Localization.Localize("NPC_CodeName_9002"), "Ann", "Bob", Localization.Localize("NPC_CodeName_9001") }, names);
				// Ranks count the player too, though the player's row isn't in the scroll: 11,
				// then the player at 7, gives rank 2. Ann follows 11, 7 and 6, so her row 2 shows
				// rank 4.
				Assert.Equal("2", Text(host, POPUPS + "PanelPopupRanking(Clone)/itemMine/labelRanking"));
				Assert.Equal("4", Text(host, POPUPS + "PanelPopupRanking(Clone)/scroll/2/labelRanking"));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		/// <summary>
		/// The result is positive while end lies ahead. The 5.9 to 6 ranges below leave room for
		/// the time the test itself takes against a six-hour timer.
		/// </summary>
		static double HoursLeft(DateTime end)
		{
			return (end - DateTime.Now).TotalHours;
		}

		// Ann and Bob, Facebook friends, each on a device of their own, on one server.
		[Fact]
		public void HeartsSentAndAskedReachTheFriendAndStaminaOffBlocksThem()
		{
			string ann = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
			string bob = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
			// The server's state lives in Ann's folder, and both players share that server.
			Process server = Setup.StartServer(ann, out string url);
			const string FRIEND = "AreaManager/playerManager/objPlayerParent/1/prefabFriend(Clone)";
			try
			{
				// Bob's first start signs him in and keeps the sign-in in his own folder, so his
				// later start goes on with it.
				StartTests.StartFacebook(bob, url, "102:Bob", "101:Ann");

				// Ann asks Bob for a heart from the shop, then sends him one from his ranking row.
				Host host = StartTests.StartFacebook(ann, url, "101:Ann", "102:Bob");
				host.Execute("click OutGameUI/panelOutGameUI/btnBuyHeart");
				// The heart tab shows no cash list.
				Assert.Throws<ArgumentException>(() => host.Find(POPUPS + "PanelPopupShop(Clone)/objCashRoot/scroll/0"));
				host.Execute("click " + POPUPS + "PanelPopupShop(Clone)/objHeartRoot/btnAsk");
				host.Execute("click " + POPUPS + "PanelPopupSend(Clone)/scroll/0/checkBox");
				host.Execute("click " + POPUPS + "PanelPopupSend(Clone)/btnOK");
				// The ask's reply refreshes no detail that was not open.
				Assert.Throws<ArgumentException>(() => host.Find(POPUPS + "PanelPopupPlayerDetail(Clone)"));
				// Hearts bought past her 10 gems: "Not enough Gems." turns the open shop to its cash list.
				for (int i = 0; i < 4; ++i)
				{
					host.Execute("click " + POPUPS + "PanelPopupShop(Clone)/objHeartRoot/btnBuyHeart");
					host.Execute("click " + POPUPS + "PanelPopupBuyStamina(Clone)/btnBuy");
				}
				host.Execute("click UICamera/PanelPopupMsg(Clone)/btnCenterOk");
				Assert.NotNull(host.Find(POPUPS + "PanelPopupShop(Clone)/objCashRoot/scroll/0"));
				Assert.Throws<ArgumentException>(() => host.Find(POPUPS + "PanelPopupShop(Clone)/objHeartRoot/btnBuyHeart"));
				host.Execute("click " + POPUPS + "PanelPopupShop(Clone)/btnExit");
				host.Execute("click OutGameUI/panelOutGameUI/bottomUI/m_BtnMap");
				// Bob's row sits at index 3 of the scroll.
				Assert.Equal("Bob", Text(host, POPUPS + "PanelPopupRanking(Clone)/scroll/3/labelName"));
				host.Execute("click " + POPUPS + "PanelPopupRanking(Clone)/scroll/3/btnSend");
				Defines.PlayerInfo friend = AccountManager.Instance.GetPlayerInfo("102");
				Assert.InRange(HoursLeft(friend.endTimeAskStamina), 5.9, 6);
				Assert.InRange(HoursLeft(friend.endTimeSendStamina), 5.9, 6);

				// Bob finds both in his mailbox, presents Ann a heart from her detail, then turns
				// his stamina off. He has cleared stage 1.
				host = StartTests.StartFacebook(bob, url, "102:Bob", "101:Ann");
				// Calling the server request directly records the clear of stage 1 without playing
				// it.
				Server.Instance.ReqPlayEndForStoryMode(1, 0, 1, 300, null);
				host.Execute("click OutGameUI/panelOutGameUI/bottomUI/m_BtnMail");
				// Sorting the event types makes the check independent of the mailbox order, and
				// Assert.Equal then compares the two sequences element by element.
				Assert.Equal(new[] { PuzzleCommon.eEventType.eEventType_SendStamina, PuzzleCommon.eEventType.eEventType_RequestStaminaChoking },
					AccountManager.Instance.GetMessages().Where(m => m.uid == "101").Select(m => m.event_type).OrderBy(t => t));
				host.Execute("click " + POPUPS + "PanelPopupMsgBox(Clone)/btnExit");
				// Slot 1 holds Bob's friend on his own map. On Ann's map, Bob sits at slot 2,
				// hence the Replace below.
				host.Execute("click " + FRIEND);
				host.Execute("click " + POPUPS + "PanelPopupPlayerDetail(Clone)/objFriendInfoRoot/timerPresent/btnPresent");
				Assert.InRange(HoursLeft(AccountManager.Instance.GetPlayerInfo("101").endTimeSendStamina), 5.9, 6);
				// The send popup, fetched only to send, stays hidden.
				Assert.Throws<ArgumentException>(() => host.Find(POPUPS + "PanelPopupSend(Clone)"));
				host.Execute("click " + POPUPS + "PanelPopupPlayerDetail(Clone)/btnExit");
				host.Execute("click OutGameUI/panelOutGameUI/bottomUI/m_BtnMap");
				host.Execute("click " + POPUPS + "PanelPopupRanking(Clone)/itemMine/btnSend");
				// Confirming the message is what turns the main player's stamina off.
				host.Execute("click UICamera/PanelPopupMsg(Clone)/btnOk");
				Assert.False(AccountManager.Instance.MainPlayer.staminaOnOff);

				// Ann finds Bob's detail blocked, his mark past stage 1.
				host = StartTests.StartFacebook(ann, url, "101:Ann", "102:Bob");
				host.Execute("click " + FRIEND.Replace("/1/", "/2/"));
				Assert.Equal(Localization.Localize("Popup_KakaoMessage_Block"), Text(host, POPUPS + "PanelPopupPlayerDetail(Clone)/objFriendInfoRoot/objDisableRoot"));
				Assert.Throws<ArgumentException>(() => host.Find(POPUPS + "PanelPopupPlayerDetail(Clone)/objFriendInfoRoot/timerPresent"));
				// Stage 1's records before its play keep his stamina off.
				host.Execute("click " + POPUPS + "PanelPopupPlayerDetail(Clone)/btnExit");
				host.Wait(1);
				host.Execute("click AreaManager/panelStage/prefabStageIcon(Clone)");
				host.Execute("click " + POPUPS + "PanelPopupReady(Clone)/btnPlay");
				// Three frames of waiting let the stage's records come back from the server before
				// Bob's stamina flag is read.
				host.Wait(3);
				Assert.False(AccountManager.Instance.GetPlayerInfo("102").staminaOnOff);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}
	}
}
