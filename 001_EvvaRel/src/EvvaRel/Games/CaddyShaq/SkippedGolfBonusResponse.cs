using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.CaddyShaq;
using System.Diagnostics;

namespace EvvaRel.Games.CaddyShaq
{
	/// <summary>
	/// Typed view of the reply to skipping the golf bonus: the free spins it awards, and how the
	/// rest of the course plays out, either with a full-course bonus (PlayForFullCourse, whose
	/// chips are ChipsBonus) or without one (FollowingPlayToCourseCompletion).
	/// </summary>
	public sealed class SkippedGolfBonusResponse
	{
		public SkippedGolfBonusResponse(GolfSkipResultDTO golfSkipResultDto)
		{
			if (golfSkipResultDto == null)
			{
				Trace.TraceWarning($"DataContract {typeof(GolfSkipResultDTO)} should not be null when constructing {GetType()}");
				return;
			}

			Common = golfSkipResultDto.Common;
			if (golfSkipResultDto.FreeSpinsTriggeredHere != null)
			{
				NumFreeSpins = golfSkipResultDto.FreeSpinsTriggeredHere.NumFreeSpins;
				RequiredWager = golfSkipResultDto.FreeSpinsTriggeredHere.RequiredWager;
			}
			FollowingPlayToCourseCompletion = golfSkipResultDto.FollowingPlayToCourseCompletion;
			if (golfSkipResultDto.PossibleFullCourseBonus != null && golfSkipResultDto.PossibleFullCourseBonus.Length > 0)
			{
				PlayForFullCourse = golfSkipResultDto.PossibleFullCourseBonus[0];
				ChipsBonus = PlayForFullCourse.ChipsWon;
			}
		}

		public Common Common { get; private set; }
		public int NumFreeSpins { get; private set; }
		public long RequiredWager { get; private set; }
		public long ChipsBonus { get; private set; }
		public FullCourseBonusDTO PlayForFullCourse { get; private set; }
		public PlayToCourseCompletionDTO FollowingPlayToCourseCompletion { get; private set; }
	}
}
