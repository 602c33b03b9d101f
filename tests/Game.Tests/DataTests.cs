/*
 * Checks that Setup.LoadedTables fills config values, stage rows and area rows from the patch.
 */
using Xunit;

namespace Game.Tests
{
	public class DataTests
	{
		[Fact]
		public void TitleLoadersFillTheTablesFromThePatch()
		{
			Setup.LoadedTables();

			Assert.Equal(1, InfoManager.Instance.GetConfigIntValue("MAX_AREA_ID"));
			Assert.Equal(8, InfoManager.Instance.GetConfigStringValue("Stage_EncryptKey").Length);
			Assert.Equal(0, InfoManager.Instance.GetStageData(1).area_id);
			Assert.NotNull(InfoManager.Instance.GetAreaData(1).name);
		}
	}
}
