using System.Collections.Generic;
using System.IO;
using EvvaRel.Games.VALRALIN;
using Game.Tests.Start;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// Valralin's song charts, as the song bonus loads them from its bundle: MGMDDDataParser fills all three lanes, each
	/// in sample order, since TapTapNotes.ShootNotes only ever looks at a lane's first note.
	/// </summary>
	public class ValralinSongChartTests
	{
		[Fact]
		public void Each_shipped_song_chart_parses_into_a_tempo_and_three_lanes_of_notes_in_sample_order()
		{
			foreach (string song in new[] { "ILoveRock", "Toxic", "WeGotTheBeat" })
			{
				string file = Path.Combine(StartTests.Root, "001_EvvaRel", "Resources", "Assets", "Bundles", "_games", "valralin", "Prefabs", "BonusGame", song + ".bytes");
				var parser = new MGMDDDataParser();
				parser.ParseSongFile(new UnityEngine.TextAsset(File.ReadAllText(file)));

				Assert.True(parser.BPM > 0, song);
				foreach (List<TapTapEvent> lane in new[] { parser.line0, parser.line1, parser.line2 })
				{
					Assert.NotEmpty(lane);
					for (int i = 1; i < lane.Count; i++)
						Assert.True(lane[i - 1].samplePointA < lane[i].samplePointA, song);
				}
			}
		}
	}
}
