using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GalnevexMiniJSON;
using GameHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NetworkTests
	{
		[Fact]
		public void JsonBoxesWholeNumbersAsIntWhereTheyFit()
		{
			Dictionary<string, object> d = (Dictionary<string, object>)Json.Deserialize("{\"a\":5,\"b\":-7,\"c\":5000000000,\"d\":1.5,\"e\":[1,\"x\"]}");

			Assert.IsType<int>(d["a"]);
			Assert.Equal(-7, (int)d["b"]);
			Assert.IsType<long>(d["c"]);
			Assert.IsType<double>(d["d"]);
			Assert.Equal(new List<object> { 1, "x" }, d["e"]);
		}

		[Fact]
		public void VersionCheckBelowTheServersMinimumAsksForAnUpdate()
		{
			EngineHost.Reset();
			string run = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Process server = Program.StartServer(port, Path.Combine(Setup.Repo, "data"), Path.Combine(run, "server-state"), "--min-client-version", (ClientVersion.Version + 1).ToString());
			try
			{
				Server.Instance.SetBaseUrl("http://127.0.0.1:" + port + "/");
				Host host = new Host(run, Path.Combine(Setup.Repo, "data"));
				host.Start();
				host.Wait(4);

				UILabel[] labels = UnityEngine.Object.FindObjectsOfType<UILabel>();
				Assert.Contains(labels, l => l.gameObject.activeInHierarchy && l.text == KeyTextReader.Instance.Get("Popup_VersionUp"));
				Assert.False(AccountManager.Instance.GetMainPlayerPID() > 0);
			}
			finally
			{
				server.Kill();
				EngineHost.Reset();
			}
		}
	}
}
