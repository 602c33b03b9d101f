using System.Collections.Generic;
using GalnevexMiniJSON;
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
	}
}
