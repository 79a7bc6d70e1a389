/*
 * Chooses one of three banner messages from the current round's pick progress; the passed
 * parameters are ignored.
 */
using System.Diagnostics;

using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class GooseMessageBannerDynamicTextStrategy : DynamicTextStrategy
	{
		public string MessageWhenNoPicksComplete { get; set; }
		public string MessageWhenSomePicksComplete { get; set; }
		public string MessageWhenNoPicksRemain { get; set; }
		
		protected IGE2PickGameHelperWritableModel writableModelHelper;
		protected IGE2PickGameHelperWritableModel WritableModelHelper { get { return writableModelHelper; } set { writableModelHelper = value; } }
		
		protected override void DoInit ()
		{
			base.DoInit ();
			
			WritableModelHelper = new GE2PickGameHelperWritableModel();
		}
		
		protected override void DoSetTextDisplayString (string[] stringParams)
		{
			if (WritableModelHelper == null)
			{
				Trace.TraceError ("GooseMessageBannerDynamiclTextStrategy.DoUpdateTextDisplay, Writable model error.");
				return;
			}
			
			int roundIndex = WritableModelHelper.GetCurrentRound();
			
			int picksComplete = WritableModelHelper.GetPicksComplete(roundIndex);
			// The checks run in order. With no picks made, the first message is shown. With
			// collects below the round's limit, the second. Otherwise the third. Example: 2 picks
			// and 0 collects of a limit of 1 shows MessageWhenSomePicksComplete.
			if (picksComplete == 0)
			{
				TextDisplayString = MessageWhenNoPicksComplete;
			}
			else if (WritableModelHelper.GetCollectsComplete(roundIndex) < WritableModelHelper.GetMaxCollects(roundIndex))
			{
				TextDisplayString = MessageWhenSomePicksComplete;
			}
			else
			{
				TextDisplayString = MessageWhenNoPicksRemain;
			}
			
			tk2dTextMeshUtils.SetText (TextMesh, TextDisplayString);
		}
	}
}
