using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		// The game from its start to the world map, on the game server stand-in.
		sealed class Game : IDisposable
		{
			public readonly Host Host;
			readonly Process mServer;

			public Game()
			{
				string run = Setup.PatchedRunFolder();
				string data = Path.Combine(Setup.Repo, "data");
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				int port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
				mServer = GameHost.Program.StartServer(port, data, Path.Combine(run, "server-state"));
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
				Server.Instance.SetBaseUrl("http://127.0.0.1:" + port + "/");
				Host = new Host(run, data);
				Host.Start();
				Host.Wait(4);
				Host.Execute("click TitleScene/panelTitle/btnStart");
				Host.Wait(6);
			}

			public void Dispose()
			{
				mServer.Kill();
				foreach (GameObject go in EngineHost.RootObjects.ToList())
					UnityEngine.Object.DestroyImmediate(go);
			}
		}

		static void LoadTables()
		{
			Setup.PatchedRunFolder();
			InfoManager.Instance.Clear();
			List<Defines.VoidDelegate> loaders = new List<Defines.VoidDelegate>();
			InfoManager.Instance.GetLoadingFuncs(ref loaders);
			foreach (Defines.VoidDelegate load in loaders)
				load();
		}

		[Fact]
		public void PanelStaminaRefillsAHeartEachRefreshTimeUpToTheCap()
		{
			LoadTables();
			EventGameManager.Instance.Clear();
			Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
			player.max_stamina.Value = 5;
			player.stamina.Value = 3;
			player.free_pass_remain_time.Value = 0;
			player.UpdateRefreshTime(0);
			GameObject go = EngineHost.CreateSceneObjects(new SceneObject("panelStamina", typeof(PanelStamina)))[0];

			go.GetComponent<PanelStamina>().UpdateData();
			EngineHost.Frame(0.1f);
			Assert.Equal(4, player.stamina.Value);
			Assert.InRange((player.endTimeRefreshStamina - DateTime.Now).TotalSeconds, 1790, 1800);

			player.UpdateRefreshTime(0);
			EngineHost.Frame(1.1f);
			Assert.Equal(5, player.stamina.Value);
			Assert.Equal(" MAX", go.transform.Find("labelTime").GetComponent<UILabel>().text);
			UnityEngine.Object.DestroyImmediate(go);
		}

		[Fact]
		public void APurchaseTheStoreCompletesGivesItsCashThroughStep2()
		{
			using (Game game = new Game())
			{
				int cash = AccountManager.Instance.MainPlayer.cash.Value;
				InAppManager.SetPurchase("cash_50");

				AreaManager.Instance.ProcessBuyCashStep1("cash_50");
				game.Host.Wait(1);

				// 50 and the running event's 10.
				Assert.Equal(cash + 60, AccountManager.Instance.MainPlayer.cash.Value);
				Assert.False(PlayerPrefs.HasKey("CggI_tXHmwoQAhAD"));
			}
		}

		[Fact]
		public void AnUnpaidPurchaseAddsNoCashAndAnItemPastTheCashIsRefusedWithTheShop()
		{
			using (Game game = new Game())
			{
				int cash = AccountManager.Instance.MainPlayer.cash.Value;
				AreaManager.Instance.ProcessBuyCashStep1("cash_10");
				game.Host.Wait(1);
				Assert.Equal(cash, AccountManager.Instance.MainPlayer.cash.Value);
				Assert.Equal("Purchase failed", game.Host.Find("UICamera/PanelPopupMsg(Clone)/labelTitle").GetComponent<UILabel>().text);
				game.Host.Execute("click UICamera/PanelPopupMsg(Clone)/btnCenterOk");

				// Three of item 6 cost 15.
				AreaManager.Instance.ProcessBuyItem(6, 2);
				game.Host.Wait(1);
				game.Host.Execute("click UICamera/PanelPopupMsg(Clone)/btnCenterOk");
				Assert.Equal(cash, AccountManager.Instance.MainPlayer.cash.Value);
				Assert.Null(AccountManager.Instance.GetItem(6));
				Assert.NotNull(game.Host.Find("OutGameUI/m_outGameTransform/PanelPopupShop(Clone)/scroll"));
			}
		}
	}
}
