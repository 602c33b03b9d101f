using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using GameHost;
using PuzzleCommon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EventsTests
	{
		[Fact]
		public void AcceptedMessagesGiveTheirHeartAndFreePassAndLeaveTheMailbox()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				AccountManager account = AccountManager.Instance;
				AreaManager.Instance.OnClickShortcutMenu(ShortcutMenu.Type.Mail);
				host.Wait(1);
				List<Defines.MessageData> messages = account.GetMessages();
				Assert.Equal(3, messages.Count);

				AreaManager.Instance.ProcessExeMessage(messages.Find(m => m.payment_type == ePaymentType.ePaymentType_Stamina));
				host.Wait(1);
				AreaManager.Instance.ProcessExeMessage(messages.Find(m => m.event_type == eEventType.eEventType_RewarStaminaFreePass));
				host.Wait(1);

				Assert.Equal(6, account.MainPlayer.stamina.Value);
				Assert.InRange(account.MainPlayer.free_pass_remain_time.Value, 3500, 3600);
				Assert.Equal(eEventType.eEventType_DeliverUnLockKey, Assert.Single(account.GetMessages()).event_type);
				Assert.True(account.MainPlayer.isHaveMessage);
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
				Server.Instance.ReqPlayEndForStoryMode(2, 0, 1, 300, null);
				AccountManager.Instance.UpdateStageClearInfo(2);
				AreaManager.Instance.ChangeStep(AreaManager.PlayStep.WaitInput);
				host.Wait(1);
				Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
				int cash = player.cash.Value;
				Assert.Equal("Scratch_Back_Silver", host.Find("OutGameUI/m_outGameTransform/PanelPopupScratch(Clone)/SpriteBackImage").GetComponent<UISprite>().spriteName);

				host.Execute("click OutGameUI/m_outGameTransform/PanelPopupScratch(Clone)/btnSelect");
				host.Wait(1);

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
			Setup.PatchedRunFolder();
			InfoManager.Instance.Clear();
			List<Defines.VoidDelegate> loaders = new List<Defines.VoidDelegate>();
			InfoManager.Instance.GetLoadingFuncs(ref loaders);
			foreach (Defines.VoidDelegate load in loaders)
				load();
			EventGameManager.Instance.Clear();
			OptionManager.Instance.SetAlarm(true);
			Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
			player.max_stamina.Value = 5;
			player.stamina.Value = 2;
			player.endTimeRefreshStamina = DateTime.Now.AddSeconds(120.5);
			GameObject go = EngineHost.CreateSceneObjects(new SceneObject("LocalPushManager", typeof(LocalPushManager)))[0];
			TextWriter error = Console.Error;
			StringWriter log = new StringWriter();
			Console.SetError(log);
			try
			{
				EngineHost.SendApplicationPause(true);
				// The next heart in 120 s, the two after it STAMINA_REFRESH_TIME (1800 s) apart.
				Assert.Contains("LocalPush.LocalNotification(com.unity3d.player.UnityPlayer, 3720,", log.ToString());

				EngineHost.SendApplicationPause(false);
				player.stamina.Value = 5;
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

		[Fact]
		public void BillionRecordsKeepThePlayersLapApartFromTheOthers()
		{
			AccountManager account = AccountManager.Instance;
			account.ClearPlayerRecords();
			account.MainPlayer.UID = "me";

			account.UpdateBillionRecord("me", 61.5f);
			account.UpdateBillionRecord("friend", 80f);
			account.UpdateBillionRecord("friend", 70.25f);

			Assert.Equal(61.5f, account.MainPlayer.lapTime);
			Defines.RecordData record = Assert.Single(account.GetPlayerRecordsClone());
			Assert.Equal("friend", record.uid);
			Assert.Equal(70.25f, record.lap_time);
		}
	}
}
