/*
 * Checks how the client's JSON parser boxes numbers. It also runs a version check against a server
 * started with a minimum client version one above the client's.
 */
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
			// c is past int range (5,000,000,000 > 2,147,483,647), so it stays long, and d has a
			// fraction, so it becomes double.
			Dictionary<string, object> d = (Dictionary<string, object>)Json.Deserialize("{\"a\":5,\"b\":-7,\"c\":5000000000,\"d\":1.5,\"e\":[1,\"x\"]}");

			Assert.IsType<int>(d["a"]);
			Assert.Equal(-7, (int)d["b"]);
			Assert.IsType<long>(d["c"]);
			Assert.IsType<double>(d["d"]);
			Assert.Equal(new List<object> { 1, "x" }, d["e"]);
		}

		[Fact]
		public void VersionCheckBelowTheServersMinimumFailsWithTheLowClientVersionCode()
		{
			string run = Setup.PatchedRunFolder();
			Process server = Setup.StartServer(run, out string url, "--min-client-version", (ClientVersion.Version + 1).ToString());
			try
			{
				int code = -1;
				Server.Instance.SetBaseUrl(url);
				Server.Instance.ReqVersionCheck("", ClientVersion.Version, 0, (ok, error_code, data) => code = error_code);
				// Polls up to 100 times, each a 20 ms sleep plus a 0.03 s engine frame, until the
				// callback sets code; -1 means no reply yet.
				for (int i = 0; i < 100 && code < 0; ++i)
				{
					System.Threading.Thread.Sleep(20);
					EngineHost.Frame(0.03f);
				}

				Assert.Equal((int)eVersionCheckErrorCode.eVersionCheckErrorCode_Failed_LowClientVersion, code);
			}
			finally
			{
				server.Kill();
				// This test starts its own server without StartTests.EndGame, so it kills the
				// server and resets the engine itself.
				EngineHost.Reset();
			}
		}
	}
}
