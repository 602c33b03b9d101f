using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GalnevexMiniJSON;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PlayTests
	{
		const string PIECES = "StageManager/object_manager/objPieceParent/prefabPiece(Clone)";
		const string TILES = "StageManager/field_manager/objTileParent/prefabTile(Clone)";

		// A stage of one row of three tiles and one colour, so its three pieces make a chain.
		internal static StageJsonData Row(int turns, int target)
		{
			StageJsonData data = new StageJsonData();
			data.ReadData((Dictionary<string, object>)Json.Deserialize("{\"level\":5,\"horizontalNum\":3,\"verticalNum\":1,\"gameClearType\":\"turn\",\"turnNum\":" + turns
				+ ",\"targetScore\":" + target + ",\"colorNum\":1,\"mapData\":[1,1,1],\"rollData\":[0,0,0],\"pieceData\":[100,100,100],\"enemyData\":[]}"));
			data.UpdateData();
			return data;
		}

		// From the start to the map, then into the play of stage_id (its level replaced by level when
		// given), past the stage's goal popup.
		static Host Play(out Process server, int stage_id, StageJsonData level)
		{
			Host host = StartTests.StartGame(out server);
			Defines.SelectedStageRecordData stage = AccountManager.Instance.SelectedStage;
			stage.Clear();
			stage.stage_id = stage.visible_num = stage_id;
			if (level != null)
				InfoManager.Instance.SetLevelData(stage_id - 1, level);
			AreaManager.Instance.ProcessStartGame(true);
			host.Wait(4);
			host.Execute("click PhasePlay/m_inGameGransform/PanelPopupStageGoal(Clone)");
			host.Wait(3);
			return host;
		}

		static int Turns(Host host)
		{
			return int.Parse(host.Find("InGameUI/panelInGameUI/bottomUI/turn/labelTurn").GetComponent<UILabel>().text);
		}

		[Fact]
		public void AChainPlaysTheStageToItsResultOnTheMap()
		{
			Host host = Play(out Process server, 2, Row(1, 10));
			try
			{
				// Stage 1 cleared before, so this clear opens stage 3.
				AccountManager.Instance.MainPlayer.prevStageNum.Value = 1;
				Assert.Equal(StageManager.PlayStep.WaitInput, StageManager.Instance.GetCurrentState());
				host.Execute("drag " + PIECES + " " + PIECES + "#2 " + PIECES + "#3");
				host.Wait(8);

				// 30 of money is over twice the 10 wanted: three stars, kept by the server.
				Assert.Equal(CommonDefine.Phase.Worldmap, PhaseManager.Instance.CurrentPhase);
				Assert.Equal(30, AccountManager.Instance.SelectedStage.gained_money.Value);
				Assert.Equal(3, AccountManager.Instance.SelectedStage.gained_star.Value);
				Assert.Equal(3, AccountManager.Instance.GetGainedStar(2, false));
				Assert.NotNull(host.Find("OutGameUI/m_outGameTransform/PanelPopupSuccess(Clone)/btnNext"));
				// The play's heart, spent at its start, comes back with a first clear.
				Assert.Equal(5, AccountManager.Instance.MainPlayer.stamina.Value);

				// Exit leaves the map waiting, without stage 3's ready popup that Next opens (for a
				// player whose review is rewarded, so no rate popup comes between).
				AccountManager.Instance.MainPlayer.isGetReviewReward = true;
				host.Execute("click OutGameUI/m_outGameTransform/PanelPopupSuccess(Clone)/btnExit");
				host.Wait(5);
				Assert.Throws<System.ArgumentException>(() => host.Find("OutGameUI/m_outGameTransform/PanelPopupReady(Clone)"));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void TheReadyPopupsPlayStartsTheStageForAHeart()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				host.Execute("click AreaManager/panelStage/prefabStageIcon(Clone)");
				host.Wait(2);
				host.Execute("click OutGameUI/m_outGameTransform/PanelPopupReady(Clone)/btnPlay");
				host.Wait(4);

				Assert.Equal(CommonDefine.Phase.Play, PhaseManager.Instance.CurrentPhase);
				Assert.Equal(1, AccountManager.Instance.SelectedStage.stage_id);
				Assert.Equal(4, AccountManager.Instance.MainPlayer.stamina.Value);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void ThePauseMenuShowsHowToPlayPageByPageResumesAndGivesUp()
		{
			const string HOWTO = "InGameUI/m_outGameTransform/PanelPopupHowTo(Clone)";
			Host host = Play(out Process server, 2, Row(5, 1000));
			try
			{
				// The one page of four that shows.
				Func<int> page = () => Enumerable.Range(0, 4).Single(i => host.Find(HOWTO).transform.Find("objHowto" + i).gameObject.activeSelf);
				host.Execute("click InGameUI/panelInGameUI/topUI/btnConfig");
				host.Execute("click InGameUI/panelPause/btnHowTo");
				Assert.Equal(0, page());
				host.Execute("click " + HOWTO + "/BtnRight");
				Assert.Equal(1, page());
				host.Execute("click " + HOWTO + "/BtnLeft");
				Assert.Equal(0, page());

				host.Execute("click " + HOWTO + "/BtnExit");
				host.Execute("click InGameUI/panelPause/btnClose");
				host.Wait(1);
				Assert.Throws<ArgumentException>(() => host.Find("InGameUI/panelPause"));
				Assert.Equal(StageManager.PlayStep.WaitInput, StageManager.Instance.GetCurrentState());

				// Giving up fails the stage: back on the map, its heart spent.
				host.Execute("click InGameUI/panelInGameUI/topUI/btnConfig");
				host.Execute("click InGameUI/panelPause/btnExit");
				host.Execute("click UICamera/PanelPopupImgMsg(Clone)/btnSwitchOk");
				host.Wait(6);
				Assert.Equal(CommonDefine.Phase.Worldmap, PhaseManager.Instance.CurrentPhase);
				Assert.Equal(Localization.Localize("Popup_Fail_Heart_Comsumed"), host.Find("OutGameUI/m_outGameTransform/PanelPopupFail(Clone)/labelText").GetComponent<UILabel>().text);
				Assert.Equal(4, AccountManager.Instance.MainPlayer.stamina.Value);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void AContinueAddsTurnsForCashUntilTheCashIsTooLittle()
		{
			Host host = Play(out Process server, 2, Row(1, 1000));
			try
			{
				host.Execute("drag " + PIECES + " " + PIECES + "#2 " + PIECES + "#3");
				host.Wait(4);
				Assert.NotNull(host.Find("InGameUI/panelResult/objBuy"));
				Assert.Equal(0, Turns(host));

				int cash = AccountManager.Instance.MainPlayer.cash.Value;
				int continues = cash / 3;
				for (int i = 0; i < continues; ++i)
				{
					StageManager.Instance.SetContinue();
					host.Wait(2);
				}
				Assert.Equal(5 * continues, Turns(host));
				Assert.Equal(cash - 3 * continues, AccountManager.Instance.MainPlayer.cash.Value);
				Assert.Equal(StageManager.PlayStep.WaitInput, StageManager.Instance.GetCurrentState());

				// The server refuses a continue it can't be paid for: no turns, the shop offered.
				StageManager.Instance.SetContinue();
				host.Wait(2);
				Assert.Equal(5 * continues, Turns(host));
				Assert.NotNull(host.Find("UICamera/PanelPopupMsg(Clone)/btnCenterOk"));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void TheTutorialTakesOnlyTheWholeIndicatedChain()
		{
			Host host = Play(out Process server, 1, null);
			try
			{
				Assert.Equal(0, TutorialManager.Instance.ActivatedTutorial.step_id);
				// Three of the four indicated pieces, and pieces off the indicated tiles: refused.
				host.Execute("drag " + TILES + "#3 " + TILES + "#8 " + TILES + "#13");
				host.Execute("drag " + TILES + " " + TILES + "#6 " + TILES + "#11");
				host.Wait(2);
				Assert.Equal(0, TutorialManager.Instance.ActivatedTutorial.step_id);
				Assert.Equal(20, Turns(host));

				host.Execute("drag " + TILES + "#3 " + TILES + "#8 " + TILES + "#13 " + TILES + "#18");
				host.Wait(3);
				Assert.Equal(1, TutorialManager.Instance.ActivatedTutorial.step_id);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void ChainsUpgradeAndGoalsCountAsTheTablesSay()
		{
			Setup.LoadedTables();

			// The piece at each place of a chain of coins: a bill at the 4th, a wad at the 6th, a
			// great man at the 8th (PieceUpgrade need_piece 4, 6, 8); an upgraded piece stays as it is.
			List<Piece> chain = new List<Piece>();
			List<Defines.CoinUpgrade> upgrades = new List<Defines.CoinUpgrade>();
			for (int i = 0; i < 8; ++i)
			{
				Piece coin = new GameObject().AddComponent<Piece>();
				upgrades.Add(InGameInput.GetUpgradeType(chain, coin));
				chain.Add(coin);
			}
			Assert.Equal(new[] { 0, 0, 0, 1, 0, 2, 0, 3 }, upgrades.ConvertAll(u => (int)u));

			// Goals: the money, then each cod target of its piece type and colour, any colour for an
			// all-colour piece.
			StageJsonData level = Row(1, 100);
			level.ReadData((Dictionary<string, object>)Json.Deserialize("{\"cod\":\"[[100,1,2]]\"}"));
			level.UpdateData();
			StageGoalManager goals = new StageGoalManager();
			List<int> counted = new List<int>();
			goals.Initialize(() => 0, (type, color, count) => counted.Add(count));
			goals.SetData(level);
			Assert.False(goals.IsCompleteGoals(100));
			goals.CompleteData(Defines.PieceType.NORMAL_MODE, Defines.ColorType.Yellow, false);
			goals.CompleteData(Defines.PieceType.EVOLVING_MODE, Defines.ColorType.Green, false);
			goals.CompleteData(Defines.PieceType.NORMAL_MODE, Defines.ColorType.Green, false);
			goals.CompleteData(Defines.PieceType.NORMAL_MODE, Defines.ColorType.Yellow, true);
			Assert.Equal(new[] { 1, 0 }, counted);
			Assert.False(goals.IsCompleteGoals(99));
			Assert.True(goals.IsCompleteGoals(100));
			Assert.Equal(2, level.codData[0].count);
		}
	}
}
