using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GalnevexMiniJSON;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FriendsTests
	{
		const string POPUPS = "OutGameUI/m_outGameTransform/";

		// The open ready popup's stage, on level, to its result: one chain of the level's three pieces.
		static void Play(Host host, StageJsonData level)
		{
			InfoManager.Instance.SetLevelData(0, level);
			host.Execute("click " + POPUPS + "PanelPopupReady(Clone)/btnPlay");
			host.Wait(4);
			host.Execute("click PhasePlay/m_inGameGransform/PanelPopupStageGoal(Clone)");
			host.Wait(3);
			const string PIECES = "StageManager/object_manager/objPieceParent/prefabPiece(Clone)";
			host.Execute("drag " + PIECES + " " + PIECES + "#2 " + PIECES + "#3");
			host.Wait(8);
		}

		static string Text(Host host, string path)
		{
			return host.Find(path).GetComponent<UILabel>().text;
		}

		// A server stand-in for the players of a new run folder.
		static Process NewServer(out string run, out string url)
		{
			run = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
			return Setup.StartServer(run, out url);
		}

		[Fact]
		public void AFriendsHelpFromTheMailboxClearsTheStageOfThePlayerWhoAsked()
		{
			Process server = NewServer(out string run, out string url);
			try
			{
				StartTests.StartFacebook(Path.Combine(run, "bob"), url, "b1:Bob", "a1:Alice");
				// Alice fails stage 1 (a goal out of one move's reach) and asks Bob.
				Host host = StartTests.StartFacebook(Path.Combine(run, "alice"), url, "a1:Alice", "b1:Bob");
				host.Execute("click AreaManager/panelStage/prefabStageIcon(Clone)");
				host.Wait(1);
				Play(host, PlayTests.Row(1, 1000));
				host.Execute("click InGameUI/panelResult/btnRequestFriendProxyPlay");
				host.Execute("click " + POPUPS + "PanelPopupHelpFriend(Clone)/scroll/0/checkBox");
				host.Execute("click " + POPUPS + "PanelPopupHelpFriend(Clone)/btnOK");
				host.Execute("click UICamera/PanelPopupMsg(Clone)/btnOk");
				host.Wait(1);

				// Bob plays it from his mailbox and clears it with three stars; his own map stays.
				host = StartTests.StartFacebook(Path.Combine(run, "bob"), url, "b1:Bob", "a1:Alice");
				host.Execute("click OutGameUI/panelOutGameUI/bottomUI/m_BtnMail");
				host.Wait(1);
				host.Execute("click " + POPUPS + "PanelPopupMsgBox(Clone)/scroll/1/btnOk");
				host.Wait(1);
				Play(host, PlayTests.Row(1, 10));
				Assert.NotNull(host.Find(POPUPS + "PanelPopupSuccess(Clone)/btnNext"));
				Assert.Equal(-1, AccountManager.Instance.GetGainedStar(1, false));

				// His reply's OK clears Alice's stage 1 with those stars, pays nothing, and stage 2 is next.
				host = StartTests.StartFacebook(Path.Combine(run, "alice"), url, "a1:Alice", "b1:Bob");
				AccountManager account = AccountManager.Instance;
				int cash = account.MainPlayer.cash.Value;
				host.Execute("click OutGameUI/panelOutGameUI/bottomUI/m_BtnMail");
				host.Wait(1);
				host.Execute("click " + POPUPS + "PanelPopupMsgBox(Clone)/scroll/1/btnOk");
				host.Wait(3);
				Assert.Equal(3, account.GetGainedStar(1, false));
				Assert.Equal(2, account.TargetStageID);
				Assert.Equal(cash, account.MainPlayer.cash.Value);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void TheTenthInviteGivesItsRewardAndTheInvitePopupShowsTheServersCounts()
		{
			Process server = NewServer(out string run, out string url);
			string friends = string.Join(",", Enumerable.Range(1, 10).Select(i => "i" + i + ":Friend" + i));
			try
			{
				Host host = StartTests.StartFacebook(run, url, "c1:Carol", "", friends);
				int cash = AccountManager.Instance.MainPlayer.cash.Value;
				AreaManager.Instance.OnClickShortcutMenu(ShortcutMenu.Type.Invite);
				host.Wait(1);
				for (int i = 0; i < 10; ++i)
				{
					host.Execute("click " + POPUPS + "PanelPopupInvite(Clone)/scroll/" + i + "/btnInvite");
					host.Wait(1);
					host.Execute("click UICamera/PanelPopupMsg(Clone)/btnOk");
					host.Wait(1);
				}
				// The invite popup's reward at 10 (RewardData 2): 5 cash.
				Assert.StartsWith(string.Format(Localization.Localize("Popup_Reward_Invite_Sum"), 10), Text(host, POPUPS + "PanelPopupReward(Clone)/labelText"));
				Assert.Equal(cash + InfoManager.Instance.GetRewardData(2).item_count, AccountManager.Instance.MainPlayer.cash.Value);

				// A new session's popup shows the server's count, and none of them to invite again.
				host = StartTests.StartFacebook(run, url, "c1:Carol", "", friends);
				AreaManager.Instance.OnClickShortcutMenu(ShortcutMenu.Type.Invite);
				host.Wait(1);
				Assert.Equal(string.Format(Localization.Localize("Popup_Invite_Content"), 10), Text(host, POPUPS + "PanelPopupInvite(Clone)/labelData"));
				Assert.DoesNotContain("btnInvite", host.Screen());
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void TheLoginAfterAWeekRewardsTheTopLapInTheRewardsPopupAndOpensTheLockStageWaitedFor()
		{
			Process server = NewServer(out string run, out string url);
			try
			{
				Host host = StartTests.StartFacebook(run, url, "e1:Eve", "");
				// The week's best lap of mission 1, ahead of its four NPCs; stages 1 to 7 cleared and
				// the lock stage 8's wait started. Then a week passes.
				int cash = 0;
				Server.Instance.ReqPlayEndForBillionMode(1, 4000, true, (ok, code, data) => cash = (int)((Dictionary<string, object>)Json.Deserialize(data))["Cash"]);
				for (int stage = 1; stage <= 7; ++stage)
					Server.Instance.ReqPlayEndForStoryMode(stage, 0, 1, 300, null);
				Server.Instance.ReqCheckUnlockStage(8, false, null);
				host.Wait(1);
				server.Kill();
				string state = Path.Combine(run, "server-state", "players.json");
				JsonNode saved = JsonNode.Parse(File.ReadAllText(state));
				JsonNode eve = saved["Players"][0];
				foreach (JsonNode lap in eve["LapRecords"].AsArray())
					lap["Week"] = lap["Week"].GetValue<DateTime>().AddDays(-7);
				eve["UnlockStart"]["8"] = eve["UnlockStart"]["8"].GetValue<DateTime>().AddDays(-7);
				File.WriteAllText(state, saved.ToJsonString());
				server = Setup.StartServer(run, out url);

				host = StartTests.StartFacebook(run, url, "e1:Eve", "");
				// Rank 1: the mission's FirstRewardCount, 30.
				Assert.StartsWith(string.Format(Localization.Localize("Popup_Reward_Event_Ranking"), 1), Text(host, POPUPS + "PanelPopupReward(Clone)/labelText"));
				Assert.Equal(cash + 30, AccountManager.Instance.MainPlayer.cash.Value);
				Assert.Equal(9, AccountManager.Instance.TargetStageID);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}
	}
}
