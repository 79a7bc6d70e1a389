/*
 * Writes the first given state name into the writable game model under CurrentState; null or empty
 * input leaves it unchanged, and extra entries are ignored.
 */
using UnityEngine;
namespace GameEngine2.Strategies
{
	public class StateAccessStrategy : AViewStrategy
	{
		public const string STATE_ACCEESOR = "CurrentState";

		public StateAccessStrategy()
		{

		}

		public void SetCurrentState(string[] states)
		{
			if (states != null && states.Length > 0)
			{
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<string>(STATE_ACCEESOR, states[0]);
			}
		}
	}
}
