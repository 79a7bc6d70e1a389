/*
 * Reads a song chart TextAsset line by line. A line containing an underscore is split on it: BPM_n
 * stores the beats value, and line1_ to line3_ fill line0 to line2 with note events parsed from
 * brace groups, while any other line is skipped. A note number that fails to parse becomes 0 and
 * does not abort the parse.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace EvvaRel.Games.VALRALIN
{
	public class MGMDDDataParser
	{
		public int BPM;

		public List<TapTapEvent> line0;
		public List<TapTapEvent> line1;
		public List<TapTapEvent> line2;

		public void ParseSongFile(TextAsset songTxt)
		{
			string[] songData = songTxt.text.Split('\n');

			foreach (string s in songData)
			{
				if (s.Contains("_"))
				{
					string[] tmpInfo = s.Split('_');

					if (tmpInfo[0] == "BPM")
					{
						if (int.TryParse(tmpInfo[1], out BPM))
						{
							Debug.Log("Bpm parsed: " + BPM);
						}
						else
						{
							Debug.LogError("BPM FAILED TO PARSE!");
						}
					}

					if (tmpInfo[0].Contains("line"))
					{
						int lineNumber = 0;

						// The chart counts rails from 1, so line1 fills line0, line2 fills line1
						// and line3 fills line2; other numbers are ignored.
						if (int.TryParse(tmpInfo[0].Replace("line", string.Empty), out lineNumber))
						{
							if (lineNumber == 1)
							{
								line0 = parseLine(tmpInfo[1]);
							}
							else if (lineNumber == 2)
							{
								line1 = parseLine(tmpInfo[1]);
							}
							else if (lineNumber == 3)
							{
								line2 = parseLine(tmpInfo[1]);
							}
						}
						else
						{
							Debug.LogError("Line Failed to parse!");
						}
					}
				}
			}
		}

		private void DebugData(List<TapTapEvent> target)
		{
			for (int i = 0; i < target.Count; i++)
			{
				Debug.Log(target[i].samplePointA);
			}
		}

		/// <summary>
		/// Takes each line string and parses it into a list of notes with a sample point and sample duration
		/// </summary>
		private List<TapTapEvent> parseLine(string s)
		{
			List<TapTapEvent> tmpList = new List<TapTapEvent>();

			int openBracket = 0;
			int closeBracket = 0;

			// Each pass takes the first {a:d} group and removes it, e.g. {100:20}{300:40} gives
			// events (100,20) then (300,40); text that lacks either brace ends the loop.
			while (s.Length > 0)
			{
				openBracket = s.IndexOf('{');
				closeBracket = s.IndexOf('}');

				if (openBracket < 0 || closeBracket < 0)
				{
					break;
				}

				string substring = s.Substring(openBracket, closeBracket - openBracket + 1);

				substring = substring.Replace("{", string.Empty);
				substring = substring.Replace("}", string.Empty);

				//Now we have something like 431464823:662174
				string[] values = substring.Split(':');

				//Now we have an array of strings to parse out

				int sampleA = 0;
				// A value that will not parse leaves 0 in place.
				int.TryParse(values[0], out sampleA);

				int sampleD = 0;
				int.TryParse(values[1], out sampleD);

				tmpList.Add(new TapTapEvent(sampleA, sampleD));

				s = s.Remove(openBracket, closeBracket - openBracket + 1);
			}

			return tmpList;
		}
	}
}
