/*
 * Exercises the world map after a guest start: moving between areas, the notice, like and exit
 * popups, and the promotion and push registration sent at login. Each test runs the whole game on
 * its own server and checks both the managers' state and the scene's labels, found by path through
 * the host. Effects on the server side are read from server.log in the run folder, which ServerLog
 * opens while the server is still writing it. The quit check polls that log, because nothing waits
 * for the logout request to finish.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WorldmapTests
	{
		[Fact]
		public void MoveAreaLaysOutTheNextAreaAndStopsAtTheLast()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				// Forced: the login's own popups may still hold the map's step.
				AreaManager.Instance.MoveArea(true, false);
				host.Wait(2);
				// From area 0 the forced move lays out area 1, whose stage icon reads 8 and whose
				// name is shown in the map's name label.
				Assert.Equal(1, AreaManager.Instance.SelectedArea);
				Assert.Equal("8", host.Find("AreaManager/panelStage/prefabStageIcon(Clone)/labelStage").GetComponent<UILabel>().text);
				Assert.Equal("Harbor Town", host.Find("OutGameUI/panelOutGameUI/areaNameUI/labelName").GetComponent<UILabel>().text);

				// Area 1 is MAX_AREA_ID.
				AreaManager.Instance.MoveArea(true, false);
				host.Wait(2);
				Assert.Equal(1, AreaManager.Instance.SelectedArea);

				// With the second argument true the move goes back, from area 1 to area 0.
				AreaManager.Instance.MoveArea(true, true);
				host.Wait(2);
				Assert.Equal(0, AreaManager.Instance.SelectedArea);
				Assert.Equal("Green Valley", host.Find("OutGameUI/panelOutGameUI/areaNameUI/labelName").GetComponent<UILabel>().text);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		// The map's notice, Facebook like and back key.
		[Fact]
		public void TheMapsNoticeLikeAndExitPopupDoTheirJobs()
		{
			Host host = StartTests.StartGame(out Process server);
			try
			{
				const string POPUPS = "OutGameUI/m_outGameTransform/";
				Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
				host.Execute("click OutGameUI/panelOutGameUI/eventStageUI/btnEventNews");
				host.Wait(1);
				// The notice page's address carries the game, the English language code and a GMT
				// offset of 0 as query parameters.
				Assert.Equal("http://localhost/notice?game=1&languageCode=en&GMT=0", host.Find(POPUPS + "PanelPopupNotice(Clone)").GetComponent<WebViewObject>().Url);
				host.Execute("click " + POPUPS + "PanelPopupNotice(Clone)/btnExit");
				host.Wait(1);
				Assert.False(OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Notice).gameObject.activeSelf);

				// The like's reward is FacebookLike's 5 cash, once: the button goes.
				int cash = player.cash.Value;
				host.Execute("click OutGameUI/panelOutGameUI/facebookUI/objRoot/btnFacebook");
				host.Wait(1);
				Assert.Equal(cash + 5, player.cash.Value);
				Assert.True(player.isGetFacebookLike);
				// Once the like has been rewarded, the button's root is gone, so looking it up
				// throws.
				Assert.Throws<ArgumentException>(() => host.Find("OutGameUI/panelOutGameUI/facebookUI/objRoot"));
				host.Execute("click " + POPUPS + "PanelPopupReward(Clone)/btnOk");
				host.Wait(1);

				host.Execute("key Escape");
				Assert.Equal(Localization.Localize("Popup_Msg_Exit_Game"), host.Find("UICamera/PanelPopupImgMsg(Clone)/label").GetComponent<UILabel>().text);
				host.Execute("click UICamera/PanelPopupImgMsg(Clone)/btnCancel");
				host.Wait(1);
				// Cancel closes the exit popup without asking the engine to quit.
				Assert.False(GlobalUI.Instance.IsActivated());
				Assert.False(EngineHost.QuitRequested);
				host.Execute("key Escape");
				// A second Escape opens the popup again, and its Ok asks the engine to quit.
				host.Execute("click UICamera/PanelPopupImgMsg(Clone)/btnOk");
				Assert.True(EngineHost.QuitRequested);
				// The logout reaches the server only after the quit, so the log is polled for up
				// to 5 seconds.
				Assert.True(SpinWait.SpinUntil(() => ServerLog().Contains("Logout {\"PID\":1}"), 5000));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		// With GAME_SERVER_PROMOTION, the login's promotion opens on the map; its click is counted by
		// the server and opens the store. The login also registered the device for push.
		[Fact]
		public void TheLoginRegistersForPushAndTheCrossPromotionsClickOpensTheStore()
		{
			// The variable is set before StartGame so that it is in place when the server is
			// started; the finally clears it so later tests run without a promotion.
			Environment.SetEnvironmentVariable("GAME_SERVER_PROMOTION", "com.example.other");
			Host host = StartTests.StartGame(out Process server);
			try
			{
				// The stored flag and the pushReg line with guid 1 in the log both come from the
				// login's device registration.
				Assert.Equal(1, PlayerPrefs.GetInt("IsRegistedDevice"));
				Assert.Contains("pushReg.aspx {\"gameCode\":\"YOUR_GAME_CODE\",\"guid\":1,", ServerLog());

				host.Execute("click OutGameUI/m_outGameTransform/PanelPopupPromotion(Clone)/m_btnConnect");
				host.Wait(1);
				Assert.Contains("ClickCrossPromotionBanner {\"PID\":1} -> {\"resultcode\":0", ServerLog());
				Assert.Equal("com.example.other", PlayerPrefs.GetString("PromotionBundleName"));
				// The click also moves the next promotion popup to between 23 hours and one day
				// from now.
				Assert.InRange(DateTime.Parse(AccountManager.Instance.GetNextCrossPromotionPopupTime()), DateTime.Now.AddHours(23), DateTime.Now.AddDays(1));
				Assert.False(OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.CrossPromotion).gameObject.activeSelf);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_PROMOTION", null);
				StartTests.EndGame(server);
			}
		}

		// The game server stand-in's log of each request and reply, while it writes it.
		static string ServerLog()
		{
			// FileShare.ReadWrite lets the log be opened while the server keeps it open for
			// writing; each call reads the whole log from the beginning.
			using (StreamReader reader = new StreamReader(new FileStream(Path.Combine(EngineHost.RunFolder, "server.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return reader.ReadToEnd();
		}
	}
}
