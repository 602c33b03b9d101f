using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SocialTests
	{
		const string POPUPS = "OutGameUI/m_outGameTransform/";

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
				typeof(AreaManager).GetField("mSelectedIcon", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AreaManager.Instance, icon);
				int cash = account.MainPlayer.cash.Value;

				AreaManager.Instance.ProcessUnlock();
				host.Wait(1);
				Assert.Equal(Localization.Localize("Stage_Lock_Day"), Text(host, POPUPS + "PanelPopupUnlockAsk(Clone)/m_labelTimeDays"));
				Assert.Equal("02", Text(host, POPUPS + "PanelPopupUnlockAsk(Clone)/m_labelTime1"));

				AreaManager.Instance.ProcessUnlockResult();
				host.Wait(1);
				Assert.Equal(cash - InfoManager.Instance.GetPopupShopData(0).item_price, account.MainPlayer.cash.Value);
				host.Execute("click " + POPUPS + "PanelPopupUnlock(Clone)/btnNext");
				host.Execute("click " + POPUPS + "PanelPopupUnlockResult(Clone)/btnNext");
				host.Wait(2);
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
				Assert.Equal("2", Text(host, POPUPS + "PanelPopupRanking(Clone)/itemMine/labelRanking"));
				Assert.Equal("4", Text(host, POPUPS + "PanelPopupRanking(Clone)/scroll/2/labelRanking"));
			}
			finally
			{
				StartTests.EndGame(server);
			}
		}

		[Fact]
		public void AFriendSentStaminaWaitsItsRefreshTimeAndStaminaOffBlocksThem()
		{
			AccountManager account = AccountManager.Instance;
			Defines.PlayerInfo friend = new Defines.PlayerInfo { UID = "2", isRegistered = true, staminaOnOff = true };
			account.listFriends.Add(friend);
			try
			{
				account.UpdateFriendsStaminaInfo("2", 6 * 3600, true);
				DateTime end = friend.endTimeSendStamina;
				Assert.InRange((end - DateTime.Now).TotalHours, 5.99, 6);

				// A reply without a wait keeps the one running.
				account.UpdateFriendsStaminaInfo("2", 0, true);
				Assert.Equal(end, friend.endTimeSendStamina);
				Assert.False(account.IsBlockedPlayer("2"));

				account.UpdateFriendsStaminaInfo("2", 0, false);
				Assert.True(account.IsBlockedPlayer("2"));
			}
			finally
			{
				account.listFriends.Remove(friend);
			}
		}
	}
}
