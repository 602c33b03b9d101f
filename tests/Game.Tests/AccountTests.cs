/*
 * Runs account, language and achievement behaviour through the game. The Facebook test drives a
 * live game with its server process, while the other two use only a patched run folder. Each test
 * puts back what it changed. EndGame stops the server in finally, and the language test restores
 * language 0 and destroys its title object.
 */
using System.Diagnostics;
using GameHost;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AccountTests
	{
		// A guest back at the title signs in with the Facebook id of another player: the found
		// account is offered, and its Load logs in as that account.
		[Fact]
		public void FacebookLoginFromTheTitleOffersTheFoundAccountAndLoadsIt()
		{
			// The guest the game starts with is player 1, as checked below, so the account
			// registered next is player 2 with UID "100".
			Host host = StartTests.StartGame(out Process server);
			try
			{
				Server.Instance.ReqRegister("100", "100", "Ann", eLoginType.eLoginType_Facebook, "", true, null);
				host.Wait(1);
				FB.User = "100:Ann";
				// Resetting the scene returns to the title, where the Facebook button signs in as
				// FB.User, given as id:name.
				GlobalUI.Instance.OnResetScene(false, 0f);
				host.Wait(4);

				host.Execute("click TitleScene/panelTitle/btnFacebookLogin");
				host.Wait(4);
				// The found account waits under a temporary id while the guest stays the main
				// player, until Load is chosen.
				Assert.Equal(2, AccountManager.Instance.GetTempUID());
				Assert.Equal(1, AccountManager.Instance.GetMainPlayerPID());
				host.Execute("click TitleScene/panelUserDataReplace/m_btnLoad");
				// Load asks for confirmation, and only the popup's OK completes the switch to
				// player 2.
				host.Execute("click UICamera/PanelPopupMsg(Clone)/btnOk");
				host.Wait(6);

				Assert.Equal(CommonDefine.Phase.Worldmap, PhaseManager.Instance.CurrentPhase);
				Assert.Equal(2, AccountManager.Instance.GetMainPlayerPID());
				Assert.Equal(1, AccountManager.Instance.GetMainPlayerLoginType());
				Assert.Equal("100", AccountManager.Instance.MainPlayer.UID);
				Assert.Equal("Ann", AccountManager.Instance.MainPlayer.name);
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void LanguageChosenInOptionsIsTheTitlesTextsAfterTheReset()
		{
			Setup.PatchedRunFolder();
			// The language is set before the title object is created and is checked right after,
			// and finally sets 0 back so later tests see the default.
			OptionManager.Instance.SetLanguage(1);
			GameObject go = null;
			try
			{
				go = EngineHost.CreateSceneObjects(new SceneObject("TitleScene", typeof(TitleScene)))[0];

				Assert.Equal("Spanish", CommonDefine.CurrentLanaguage);
				Assert.Equal("Conectar", KeyTextReader.Instance.Get("Connect_Key"));
			}
			finally
			{
				OptionManager.Instance.SetLanguage(0);
				Object.DestroyImmediate(go);
			}
		}

		// MakeBill1P_50 (…QAA) carries what passes its 50 into MakeBill1P_200 (…QAQ), once.
		[Fact]
		public void AchievementPointsPastTheTargetCarryIntoTheNextStep()
		{
			Setup.PatchedRunFolder();
			// Before Init, the first achievement holds 45 of its 50 and the next holds 50 of 200.
			PlayerPrefs.SetInt("CgkI4YCKj40WEAIQAA", 45);
			PlayerPrefs.SetInt("CgkI4YCKj40WEAIQAQ", 50);
			GooglePlayGame.Instance.Init();
			CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill1P_50, 10, Defines.AchieveType.MakeBill1P_200);
			// Without Authenticate the send is not applied, so the stored 45 is unchanged.
			Assert.Equal(45, PlayerPrefs.GetInt("CgkI4YCKj40WEAIQAA"));

			GooglePlayGame.Instance.Authenticate();
			// The first send goes 45 + 10 = 55, so the first achievement stops at 50 and the 5
			// over goes to the next: 50 + 5 = 55. The second send finds the first complete and
			// adds nothing.
			CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill1P_50, 10, Defines.AchieveType.MakeBill1P_200);
			CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill1P_50, 10, Defines.AchieveType.MakeBill1P_200);

			Assert.True(CommonDefine.isAchievementComplete(Defines.AchieveType.MakeBill1P_50));
			Assert.Equal(50, PlayerPrefs.GetInt("CgkI4YCKj40WEAIQAA"));
			Assert.Equal(55, PlayerPrefs.GetInt("CgkI4YCKj40WEAIQAQ"));
			PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
			Assert.Equal(100.0, platform.Achievements["CgkI4YCKj40WEAIQAA"]);
			// Progress is reported as a percent, 55 of 200 being 27.5, compared to 5 decimal
			// places.
			Assert.Equal(55 * 100 / 200.0, platform.Achievements["CgkI4YCKj40WEAIQAQ"], 5);
		}
	}
}
