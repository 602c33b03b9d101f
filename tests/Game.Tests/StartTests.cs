using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		// The game from its Logo scene, in a fresh run folder, on a game server stand-in of its own;
		// a guest's Start leads to the world map.
		internal static Host StartGame(out Process server)
		{
			EngineHost.Reset();
			string run = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
			string data = Path.Combine(Setup.Repo, "data");
			server = Setup.StartServer(run, out string url);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
			Server.Instance.SetBaseUrl(url);
			Host host = new Host(run, data);
			host.Start();
			host.Wait(4);
			host.Execute("click TitleScene/panelTitle/btnStart");
			host.Wait(6);
			return host;
		}

		// The game of the Facebook player user ("id:name") in its own run folder, on the server at url:
		// its first start signs in, a later one goes on with the kept sign-in.
		internal static Host StartFacebook(string run, string url, string user, string friends, string invitable = "")
		{
			EngineHost.Reset();
			FB.User = user;
			FB.Friends = friends;
			FB.InvitableFriends = invitable;
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
			Server.Instance.SetBaseUrl(url);
			Host host = new Host(run, Path.Combine(Setup.Repo, "data"));
			host.Start();
			host.Wait(4);
			host.Execute("click TitleScene/panelTitle/" + (FB.IsLoggedIn ? "btnStart" : "btnFacebookLogin"));
			host.Wait(6);
			return host;
		}

		internal static void EndGame(Process server)
		{
			server.Kill();
			EngineHost.Reset();
		}

		[Fact]
		public void FirstStartRegistersAGuestAndShowsItsWorldMap()
		{
			Host host = StartGame(out Process server);
			try
			{
				Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
				Assert.Equal(CommonDefine.Phase.Worldmap, PhaseManager.Instance.CurrentPhase);
				Assert.Equal(0, AreaManager.Instance.SelectedArea);
				Assert.Equal(32, player.UID.Length);
				Assert.Equal(player.UID, AccountManager.Instance.GetMainPlayerUID());
				Assert.Equal(1, AccountManager.Instance.GetMainPlayerPID());
				Assert.Equal(5, player.stamina.Value);
				Assert.Equal(1000, player.money.Value);
				Assert.Equal("5", host.Find("OutGameUI/panelOutGameUI/topUI/panelStamina/labelHeart").GetComponent<UILabel>().text);
			}
			finally
			{
				EndGame(server);
			}
		}
	}
}
