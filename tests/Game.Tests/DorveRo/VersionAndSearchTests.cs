/*
 * Checks three shared helpers through their results alone: version comparison against a minimum, a
 * ternary search tree mapping names to ids, and JSON parsing into plain dictionaries and lists.
 * Each test builds its own input and shares no state.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network;
using DorveRo.Social;
using DorveRo.UniversalUpdate;
using Xunit;

namespace Game.Tests.DorveRo
{
	public class VersionAndSearchTests
	{
		/// <summary>
		/// Parts compare as numbers, so "1.9.0" is below "1.10" because 9 &lt; 10. Trailing zeros
		/// don't matter, so "2.0" meets "2.0.0", and an empty minimum never forces an upgrade.
		/// </summary>
		[Theory]
		[InlineData("1.9.0", "1.10", true)]
		[InlineData("1.10", "1.9.5", false)]
		[InlineData("2.0", "2.0.0", false)]
		[InlineData("2.0", "", false)]
		public void UpgradeIsRequiredOnlyBelowTheMinimumVersion(string app, string min, bool required)
		{
			Assert.Equal(required, VersionUtility.IsUpgradeRequired(app, min));
		}

		[Fact]
		public void FriendSearchFindsEveryKeyUnderAPrefix()
		{
			var tree = new TernaryTreeSearch<long>();
			tree.Add("Ann", 1);
			tree.Add("Anna", 2);
			tree.Add("Bob", 3);
			// A repeated key keeps both values in the order they were added, so "Ann" gives 1 then
			// 4.
			tree.Add("Ann", 4);

			Assert.Equal(new long[] { 1, 4 }, tree["Ann"]);
			Assert.Equal(new[] { "Ann", "Anna" }, tree.GetPrefixMatches("An").ToArray());
			// The exact key's values come first, then those of longer keys under it: 1 and 4 from
			// "Ann", then 2 from "Anna".
			Assert.Equal(new long[] { 1, 4, 2 }, tree.PrefixSearch("Ann").ToArray());
			Assert.False(tree.Contains("An"));
			// A missing key gives an empty result rather than throwing.
			Assert.Empty(tree["Zed"]);
		}

		[Fact]
		public void JsonComesBackAsPlainTrees()
		{
			var tree = (Dictionary<string, object>)JSONWrapper.Deserialize("{\"a\":[1,2.5,\"x\"],\"b\":{\"c\":true,\"d\":null}}", JSONWrapper.JSONLibrary.MiniJSON);

			// Whole numbers come back as long and fractions as double, so 1L and 2.5 are expected.
			Assert.Equal(new object[] { 1L, 2.5, "x" }, ((List<object>)tree["a"]).ToArray());
			var inner = (Dictionary<string, object>)tree["b"];
			Assert.Equal(true, inner["c"]);
			Assert.Null(inner["d"]);
			Assert.Null(JSONWrapper.Deserialize("", JSONWrapper.JSONLibrary.JsonFx));
		}
	}
}
