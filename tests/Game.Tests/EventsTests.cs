/*
 * Drives event features through the game and its server: mailbox gifts and the free pass, the
 * scratch card of a cleared stage, a billion-mode lap and its ranking, and the hearts-full push on
 * pause. The game tests start with StartTests.StartGame and stop the server in finally. They act
 * through click and drag commands on scene paths, with host.Wait between steps. The push test uses
 * only loaded tables and reads the scheduled notification from a captured Console.Error. It then
 * restores the writer and destroys its object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GalnevexMiniJSON;
using GameHost;
using PuzzleCommon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EventsTests
	{
		[Fact]
		public void AcceptedMessagesGiveTheirHeartAndFreePassAndLeaveTheMailboxAndTheFreePassKeepsAFailedStagesHeart()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				AccountManager account = AccountManager.Instance;
				AreaManager.Instance.OnClickShortcutMenu(ShortcutMenu.Type.Mail);
				host.Wait(1);
				List<Defines.MessageData> messages = account.GetMessages();
				// The new player's mailbox holds three messages, among them a heart, a free pass
				// and an unlock key.
				Assert.Equal(3, messages.Count);

				AreaManager.Instance.ProcessExeMessage(messages.Find(m => m.payment_type == ePaymentType.ePaymentType_Stamina));
				host.Wait(1);
				AreaManager.Instance.ProcessExeMessage(messages.Find(m => m.event_type == eEventType.eEventType_RewarStaminaFreePass));
				host.Wait(1);

				// 6 hearts means the accepted heart was added on top of 5.
				Assert.Equal(6, account.MainPlayer.stamina.Value);
				// The pass lasts about an hour, and the range allows for the seconds spent since
				// it started.
				Assert.InRange(account.MainPlayer.free_pass_remain_time.Value, 3500, 3600);
				Assert.Equal(eEventType.eEventType_DeliverUnLockKey, Assert.Single(account.GetMessages()).event_type);
				// The unlock-key message left in the mailbox keeps the new-mail flag on.
				Assert.True(account.MainPlayer.isHaveMessage);

				// Stage 1 started and given up under the pass: the fail popup says no heart was lost.
				host.Execute("click OutGameUI/m_outGameTransform/PanelPopupMsgBox(Clone)/btnExit");
				host.Wait(1);
				host.Execute("click AreaManager/panelStage/prefabStageIcon(Clone)");
				host.Wait(1);
				host.Execute("click OutGameUI/m_outGameTransform/PanelPopupReady(Clone)/btnPlay");
				host.Wait(4);
				host.Execute("click PhasePlay/m_inGameGransform/PanelPopupStageGoal(Clone)");
				host.Wait(3);
				host.Execute("click InGameUI/panelInGameUI/topUI/btnConfig");
				host.Execute("click InGameUI/panelPause/btnExit");
				host.Execute("click UICamera/PanelPopupImgMsg(Clone)/btnSwitchOk");
				host.Wait(6);
				Assert.Equal(Localization.Localize("Popup_Fail_In_FreePass"), host.Find("OutGameUI/m_outGameTransform/PanelPopupFail(Clone)/labelText").GetComponent<UILabel>().text);
				// Still 6 after the play, so the given-up stage took no heart.
				Assert.Equal(6, account.MainPlayer.stamina.Value);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void TheCardOfAClearedScratchStageGivesItsPrizeAndTheNextCard()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				// The layer of a popup that an earlier test's game left open would hold the map back.
				UIPopupLayerPanel.ClearLayerValue();
				// A new player's first card (state 2, silver) is on stage 2.
				Server.Instance.ReqPlayEndForStoryMode(1, 0, 1, 300, null);
				// Stages 1 and 2 are cleared on the server. The local clear info is then updated
				// and the map is put back to waiting for input, which brings up the card.
				Server.Instance.ReqPlayEndForStoryMode(2, 0, 1, 300, null);
				AccountManager.Instance.UpdateStageClearInfo(2);
				AreaManager.Instance.ChangeStep(AreaManager.PlayStep.WaitInput);
				host.Wait(1);
				Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
				int cash = player.cash.Value;
				// The silver back confirms the card is in state 2.
				Assert.Equal("Scratch_Back_Silver", host.Find("OutGameUI/m_outGameTransform/PanelPopupScratch(Clone)/SpriteBackImage").GetComponent<UISprite>().spriteName);

				const string CARD = "OutGameUI/m_outGameTransform/PanelPopupScratch(Clone)/";
				// One drag across all seven cover parts scratches the card open before its prize
				// is taken.
				host.Execute("drag " + string.Join(" ", new[] { "L0", "R0", "L1", "R1", "L2", "R2", "L3" }.Select(p => CARD + "Cover/" + p)));
				host.Execute("click " + CARD + "ItemResult/btnSelect");
				host.Wait(1);

				// The prize is 3 cash. The next card is state 3 on stage 4, and
				// IsEvnetScratchArea(0) still holds.
				Assert.Equal(cash + 3, player.cash.Value);
				Assert.Equal(3, player.event_ScrachState);
				Assert.Equal(4, player.event_ScrachStage);
				Assert.True(AccountManager.Instance.IsEvnetScratchArea(0));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void PauseSchedulesTheHeartsFullPushOnlyWhileHeartsAreMissing()
		{
			Setup.LoadedTables();
			EventGameManager.Instance.Clear();
			OptionManager.Instance.SetAlarm(true);
			Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
			// 2 of 5 hearts leaves three missing, so full comes after 120 + 2 × 1800 = 3720 s, the
			// delay the first pause must log.
			player.max_stamina.Value = 5;
			player.stamina.Value = 2;
			player.endTimeRefreshStamina = DateTime.Now.AddSeconds(120.5);
			GameObject go = EngineHost.CreateSceneObjects(new SceneObject("LocalPushManager", typeof(LocalPushManager)))[0];
			TextWriter error = Console.Error;
			StringWriter log = new StringWriter();
			// The push call is logged to Console.Error, so capturing it lets the test read what
			// was scheduled. Finally puts the old writer back.
			Console.SetError(log);
			try
			{
				EngineHost.SendApplicationPause(true);
				// The next heart in 120 s, the two after it STAMINA_REFRESH_TIME (1800 s) apart.
				Assert.Contains("LocalPush.LocalNotification(com.unity3d.player.UnityPlayer, 3720,", log.ToString());

				EngineHost.SendApplicationPause(false);
				player.stamina.Value = 5;
				// The log is cleared so the second pause is judged alone. With hearts full it
				// schedules nothing.
				log.GetStringBuilder().Clear();
				EngineHost.SendApplicationPause(true);
				Assert.DoesNotContain("LocalNotification", log.ToString());
			}
			finally
			{
				Console.SetError(error);
				UnityEngine.Object.DestroyImmediate(go);
			}
		}

		// Billion mode opened from the map, its mission's level replaced by one row of three pieces
		// of one colour, whose one chain earns the target.
		[Fact]
		public void ABillionLapFromTheMapIsKeptByTheServerAndRanksThePlayer()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				const string POPUPS = "OutGameUI/m_outGameTransform/";
				const string PIECES = "StageManager/object_manager/objPieceParent/prefabPiece(Clone)";
				// Billion level 0 is replaced before the map button is clicked, so the run below
				// plays this row. UpdateData follows ReadData, as in Row.
				StageJsonData level = new StageJsonData();
				level.ReadData((Dictionary<string, object>)Json.Deserialize("{\"level\":5,\"horizontalNum\":3,\"verticalNum\":1,\"gameClearType\":\"time\",\"totalSecond\":180,"
					+ "\"targetScore\":30,\"colorNum\":1,\"mapData\":[1,1,1],\"rollData\":[0,0,0],\"pieceData\":[100,100,100],\"enemyData\":[]}"));
				level.UpdateData();
				InfoManager.Instance.GetBillionLevelDataDic[0] = level;
				Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
				// Cash is read before the run so that the NPC rewards can be checked as one sum.
				int cash = player.cash.Value;

				host.Execute("click OutGameUI/panelOutGameUI/eventStageUI/btnEventWeeklyRank");
				host.Wait(1);
				// Max, not beaten yet, shows his reward.
				Assert.Equal("6", host.Find(POPUPS + "PanelPopupBillionRanking(Clone)/scroll/1/objRewardRoot/labelRewardCount").GetComponent<UILabel>().text);
				host.Execute("click " + POPUPS + "PanelPopupBillionRanking(Clone)/btnStart");
				host.Execute("click " + POPUPS + "PanelPopupBillionReady(Clone)/btnPlay");
				host.Wait(4);
				host.Execute("click PhasePlay/m_inGameGransform/PanelPopupStageGoal(Clone)");
				host.Wait(3);
				// Dragging the three pieces in order makes the one chain that meets the 30 target.
				host.Execute("drag " + PIECES + " " + PIECES + "#2 " + PIECES + "#3");
				host.Wait(8);

				// The lap passed the mission's four NPCs: 2 + 4 + 6 + 10 cash.
				float lap = AccountManager.Instance.SelectedStage.lap_time;
				// Any lap from 0.1 to 45 s passes, which only shows that a real lap was recorded.
				Assert.InRange(lap, 0.1f, 45f);
				Assert.Equal(cash + 22, player.cash.Value);
				host.Execute("click " + POPUPS + "PanelPopupBillionSuccess(Clone)/btnNext");
				host.Wait(2);

				// The ranking again, from the server's laps: the player's before the NPCs'.
				Assert.Equal(Mathf.RoundToInt(lap * 100f) * 0.01f, player.lapTime, 4);
				Assert.Equal("1", host.Find(POPUPS + "PanelPopupBillionRanking(Clone)/itemMine/labelRanking").GetComponent<UILabel>().text);
				Assert.Equal("2", host.Find(POPUPS + "PanelPopupBillionRanking(Clone)/scroll/0/labelRanking").GetComponent<UILabel>().text);
				// host.Find throws ArgumentException for an absent path, so this asserts that the
				// row at scroll/1 no longer shows a reward.
				Assert.Throws<ArgumentException>(() => host.Find(POPUPS + "PanelPopupBillionRanking(Clone)/scroll/1/objRewardRoot"));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}
	}
}
