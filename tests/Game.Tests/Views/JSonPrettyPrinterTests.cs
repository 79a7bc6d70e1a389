using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// JSonPrettyPrinter lays JSON out on lines and tabs: the data it prints reads back as the data it was given.
	/// </summary>
	public class JSonPrettyPrinterTests
	{
		[Theory]
		[InlineData("{\"a\":1,\"b\":[1,2],\"c\":[]}")]
		[InlineData("{\"Title\":\"Win, big!\",\"Lines\":[\"{x}\",\"[1,2]\"]}")]
		[InlineData("{\"Quote\":\"say \\\"hi, {you}\\\"\",\"Path\":\"C:\\\\\",\"n\":[{\"k\":\"]\"}]}")]
		public void ThePrintedJsonHoldsTheSameData(string json)
		{
			string pretty = JSonPrettyPrinter.Pretty(json);

			Assert.True(JToken.DeepEquals(JToken.Parse(json), JToken.Parse(pretty)), pretty);
		}
	}
}
