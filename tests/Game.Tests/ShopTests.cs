/*
 * Drives the shop and stamina code through the game's own managers and scene objects, then checks
 * the player's counters and the UI. The stamina test only loads the tables and builds one panel,
 * stepping frames by hand. The other tests start the whole game on its own server with
 * StartTests.StartGame, act through manager calls and host clicks, and wait on host time for the
 * server's replies. Each of those ends the server and resets the engine in finally, so the next
 * test begins from the initializer values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		[Fact]
		public void PanelStaminaRefillsAHeartEachRefreshTimeUpToTheCap()
		{
			Setup.LoadedTables();
			EventGameManager.Instance.Clear();
			Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
			// With 3 of 5 hearts and no free pass the refill path is in play, and a refresh time
			// of 0 means a refill is already due when the panel updates.
			player.max_stamina.Value = 5;
			player.stamina.Value = 3;
			player.free_pass_remain_time.Value = 0;
			player.UpdateRefreshTime(0);
			GameObject go = EngineHost.CreateSceneObjects(new SceneObject("panelStamina", typeof(PanelStamina)))[0];

			go.GetComponent<PanelStamina>().UpdateData();
			EngineHost.Frame(0.1f);
			Assert.Equal(4, player.stamina.Value);
			// The next refill is then about 1800 seconds away; the ten-second window leaves room
			// for the time the update and frame took.
			Assert.InRange((player.endTimeRefreshStamina - DateTime.Now).TotalSeconds, 1790, 1800);

			// Making a refill due again takes the count from 4 to 5, the cap, so the label shows "
			// MAX" instead of a countdown.
			player.UpdateRefreshTime(0);
			EngineHost.Frame(1.1f);
			Assert.Equal(5, player.stamina.Value);
			Assert.Equal(" MAX", go.transform.Find("labelTime").GetComponent<UILabel>().text);
			UnityEngine.Object.DestroyImmediate(go);
		}

		[Fact]
		public void APurchaseTheStoreCompletesGivesItsCashThroughStep2()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				int cash = AccountManager.Instance.MainPlayer.cash.Value;
				// The store is told to complete cash_50; without this the purchase fails, as the
				// next test shows.
				InAppManager.SetPurchase("cash_50");

				AreaManager.Instance.ProcessBuyCashStep1("cash_50");
				host.Wait(1);

				// 50 and the running event's 10.
				Assert.Equal(cash + 60, AccountManager.Instance.MainPlayer.cash.Value);
				Assert.False(PlayerPrefs.HasKey("CggI_tXHmwoQAhAD"));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void AnUnpaidPurchaseAddsNoCashAndAnItemPastTheCashIsRefusedWithTheShop()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				int cash = AccountManager.Instance.MainPlayer.cash.Value;
				// No SetPurchase here, so the store refuses cash_10: cash stays where it was and a
				// failure popup opens, which has to be closed before the next buy.
				AreaManager.Instance.ProcessBuyCashStep1("cash_10");
				host.Wait(1);
				Assert.Equal(cash, AccountManager.Instance.MainPlayer.cash.Value);
				Assert.Equal("Purchase failed", host.Find("UICamera/PanelPopupMsg(Clone)/labelTitle").GetComponent<UILabel>().text);
				host.Execute("click UICamera/PanelPopupMsg(Clone)/btnCenterOk");

				// Three of item 6 cost 15.
				AreaManager.Instance.ProcessBuyItem(6, 2);
				host.Wait(1);
				host.Execute("click UICamera/PanelPopupMsg(Clone)/btnCenterOk");
				// The refused item leaves cash unchanged and adds none of item 6; the shop is left
				// open on its cash page instead.
				Assert.Equal(cash, AccountManager.Instance.MainPlayer.cash.Value);
				Assert.Null(AccountManager.Instance.GetItem(6));
				Assert.NotNull(host.Find("OutGameUI/m_outGameTransform/PanelPopupShop(Clone)/objCashRoot/scroll"));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		// Stage 1's tutorial chain leaves a bill on tile 18; the bill item, bought in play, fires it.
		[Fact]
		public void AnItemBoughtInPlayIsUsedOnATileThroughTheServer()
		{
			const string TILES = "StageManager/field_manager/objTileParent/prefabTile(Clone)";
			const string DETAIL = "InGameUI/m_outGameTransform/PanelPopupItemDetail(Clone)";
			Host host = StartTests.StartGame(out Process server);
			try
			{
				Defines.SelectedStageRecordData stage = AccountManager.Instance.SelectedStage;
				stage.Clear();
				stage.stage_id = stage.visible_num = 1;
				AreaManager.Instance.ProcessStartGame(true);
				host.Wait(4);
				host.Execute("click PhasePlay/m_inGameGransform/PanelPopupStageGoal(Clone)");
				host.Wait(3);
				// Dragging across tiles 3, 8, 13 and 18 plays the chain the tutorial asks for,
				// which is what leaves the bill on tile 18.
				host.Execute("drag " + TILES + "#3 " + TILES + "#8 " + TILES + "#13 " + TILES + "#18");
				host.Wait(4);
				host.Execute("click InGameUI/m_inGameGransform/PanelPopupTutorial(Clone)");
				host.Wait(4);

				// Item 9 is paid with social points: its detail shows the points, not the cash.
				host.Execute("click InGameUI/panelInGameUI/topUI/items3");
				host.Wait(1);
				Assert.Equal(AccountManager.Instance.MainPlayer.social_point.Value.ToString(), host.Find(DETAIL + "/labelCash").GetComponent<UILabel>().text);
				Assert.Equal("IconSocialPoint", host.Find(DETAIL + "/sprCashIcon").GetComponent<UISprite>().spriteName);
				host.Execute("click " + DETAIL + "/btnExit");
				host.Wait(1);

				StageManager.Instance.ProcessBuyItem(7, 1);
				host.Wait(1);
				// The item bought during play is in the account as soon as the server's reply has
				// been handled.
				Assert.Equal(1, AccountManager.Instance.GetItem(7).count.Value);

				Assert.True(StageManager.Instance.UseInputItems(7));
				host.Wait(1);
				// Escape pressed before the server answers does not take back the item being spent.
				UICamera.Notify(host.Find(TILES + "#18"), "OnClick", null);
				host.Execute("key Escape");
				host.Wait(6);

				Assert.Equal(0, AccountManager.Instance.GetItem(7).count.Value);
				Assert.Empty(BaseObject.objectManager.GetPieces(p => p.Upgrade != Defines.CoinUpgrade.Coin));
				Assert.Equal(StageManager.PlayStep.WaitInput, StageManager.Instance.GetCurrentState());
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}
	}
}
