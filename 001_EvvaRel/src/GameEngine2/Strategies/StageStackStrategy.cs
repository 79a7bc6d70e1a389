/*
 * Keeps a stack of stage names in the game's writable model under StageNameStack and announces
 * transitions through TRANSITION_STATE_COMPLETE. Each operation finishes on the coroutine's first
 * step, before its single yield. Push and pop failures, such as a missing model, an empty stack or
 * empty parameters, are caught and traced as warnings instead of thrown.
 */
namespace GameEngine2.Strategies 
{
	using GameEngine2;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class StageStackStrategy : AStageStackStrategy
	{
		/// <summary>
		/// Reused for every PopStage dispatch, so listeners receive the same array, overwritten by
		/// the next pop.
		/// </summary>
		protected string[] stringParams = new string[1];
		/// <summary>
		/// Holds the stage being left, then the target stage, for SendStageTransition; reused
		/// across calls.
		/// </summary>
		protected string[] stageTransitionParameters = new string[2];

		public const string STAGE_NAME_STACK = "StageNameStack";

		public StageStackStrategy()
			: base()
		{

		}

		/// <summary>
		/// Logs an error when the model is missing but still returns null; Clear checks for null,
		/// while the other methods reach their catch blocks.
		/// </summary>
		protected virtual WritableModel GetWritableModel()
		{
			WritableModel writableModel = GE2GameManager.GetInstance().GameModel.writableModel;

			if (writableModel == null)
			{
				System.Diagnostics.Trace.TraceError("StageStackStrategy.GetWritableModel, Writable model error.");
			}

			return writableModel;
		}
		#region AStageStackStrategy implementation

		public override IEnumerator Clear()
		{
			WritableModel writableModel = this.GetWritableModel();

			if (writableModel != null && writableModel.GetTypedElement<Stack<string>>(STAGE_NAME_STACK, null) != null)
			{
				writableModel.GetTypedElement<Stack<string>>(STAGE_NAME_STACK, null).Clear();
				writableModel.UnsetElement(STAGE_NAME_STACK);
			}

			yield return null;
		}

		public override IEnumerator PopStage()
		{
			try
			{
				WritableModel writableModel = this.GetWritableModel();

				Stack<string> stages = writableModel.GetTypedElement<Stack<string>>(STAGE_NAME_STACK, null);
								
				if (stages != null)
				{
					// Popping an empty stack throws, which the catch turns into a warning with no
					// event sent.
					stringParams[0] = stages.Pop();
					writableModel.SetTypedElement<Stack<string>>(STAGE_NAME_STACK, stages);
					
					// In terms of the UI, all it wants is the name of the stage we are leaving.
					GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.TRANSITION_STATE_COMPLETE, stringParams);
				}
			}
			catch
			{
				System.Diagnostics.Trace.TraceWarning("StageStackStrategy.PopStage, Invalid stage stack.");
			}

			yield return null;
		}

		public override IEnumerator PushStage(string[] stringParams)
		{
			try
			{
				WritableModel writableModel = this.GetWritableModel();

				Stack<string> stages = writableModel.GetTypedElement<Stack<string>>(STAGE_NAME_STACK, null);
								
				// The first push creates the stack; this parameter shadows the stringParams field
				// and only its first element is used.
				if (stages == null)
				{
					stages = new Stack<string>();
				}

				stages.Push(stringParams[0]);
				writableModel.SetTypedElement<Stack<string>>(STAGE_NAME_STACK, stages);
			}
			catch
			{
				System.Diagnostics.Trace.TraceWarning("StageStackStrategy.PushStage, invalid stage configuration.");
			}

			yield return null;
		}

		public override IEnumerator SendStageTransition(string[] stringParams)
		{
			try
			{
				WritableModel writableModel = this.GetWritableModel();

				Stack<string> stages = writableModel.GetTypedElement<Stack<string>>(STAGE_NAME_STACK, null);

				// With FreeSpins on top of Base and stringParams {Bonus}, the event carries
				// {FreeSpins, Bonus} and Base stays on the stack.
				if (stages != null)
				{
					stageTransitionParameters[0] = stages.Pop();
					writableModel.SetTypedElement<Stack<string>>(STAGE_NAME_STACK, stages);
					
					// The stageTransitionParameters[0] is the stage we are leaving, the stringParams[0] is the stage we are going to.
					stageTransitionParameters[1] = stringParams[0];
					GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.TRANSITION_STATE_COMPLETE, stageTransitionParameters);
				}
			}	
			catch
			{
				System.Diagnostics.Trace.TraceWarning("StageStackStrategy.SendStageTransition, Invalid stage stack.");
			}

			yield return null;
		}
		#endregion
	}
}
