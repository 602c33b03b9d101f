using System.Diagnostics;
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
				Assert.Equal(1, AreaManager.Instance.SelectedArea);
				Assert.Equal("8", host.Find("AreaManager/panelStage/prefabStageIcon(Clone)/labelStage").GetComponent<UILabel>().text);
				Assert.Equal("Harbor Town", host.Find("OutGameUI/panelOutGameUI/areaNameUI/labelName").GetComponent<UILabel>().text);

				// Area 1 is MAX_AREA_ID.
				AreaManager.Instance.MoveArea(true, false);
				host.Wait(2);
				Assert.Equal(1, AreaManager.Instance.SelectedArea);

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
	}
}
