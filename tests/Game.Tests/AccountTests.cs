using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AccountTests
	{
		[Fact]
		public void FacebookIdOfAnotherAccountIsHeldAndOfferedToLoad()
		{
			Setup.PatchedRunFolder();
			AccountManager.Instance.SaveMainPlayerPID(3);
			AccountManager.Instance.SetTempUID(0);
			GameObject go = EngineHost.CreateSceneObjects(new SceneObject("TitleScene", typeof(TitleScene)))[0];
			try
			{
				typeof(TitleScene).GetMethod("OnIsExistPlatformUser", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(go.GetComponent<TitleScene>(),
					new object[] { true, 0, "{\"resultcode\":0,\"IsExistUser\":true,\"UserID\":7,\"LastStageNum\":2,\"NickName\":\"Ann\"}" });

				PanelPopupUserDataFound popup = go.GetComponentsInChildren<PanelPopupUserDataFound>(true)[0];
				Assert.True(popup.gameObject.activeSelf);
				Assert.Equal(7, AccountManager.Instance.GetTempUID());
				Assert.Equal(3, AccountManager.Instance.GetMainPlayerPID());
			}
			finally
			{
				Object.DestroyImmediate(go);
			}
		}

		[Fact]
		public void LanguageChosenInOptionsIsTheTitlesTextsAfterTheReset()
		{
			Setup.PatchedRunFolder();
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
			PlayerPrefs.SetInt("CgkI4YCKj40WEAIQAA", 45);
			PlayerPrefs.SetInt("CgkI4YCKj40WEAIQAQ", 50);
			GooglePlayGame.Instance.Init();
			CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill1P_50, 10, Defines.AchieveType.MakeBill1P_200);
			Assert.Equal(45, PlayerPrefs.GetInt("CgkI4YCKj40WEAIQAA"));

			GooglePlayGame.Instance.Authenticate();
			CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill1P_50, 10, Defines.AchieveType.MakeBill1P_200);
			CommonDefine.SendAchievementPoint(Defines.AchieveType.MakeBill1P_50, 10, Defines.AchieveType.MakeBill1P_200);

			Assert.True(CommonDefine.isAchievementComplete(Defines.AchieveType.MakeBill1P_50));
			Assert.Equal(50, PlayerPrefs.GetInt("CgkI4YCKj40WEAIQAA"));
			Assert.Equal(55, PlayerPrefs.GetInt("CgkI4YCKj40WEAIQAQ"));
			PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
			Assert.Equal(1.0, platform.Achievements["CgkI4YCKj40WEAIQAA"]);
			Assert.Equal(55 / 200.0, platform.Achievements["CgkI4YCKj40WEAIQAQ"], 5);
		}
	}
}
