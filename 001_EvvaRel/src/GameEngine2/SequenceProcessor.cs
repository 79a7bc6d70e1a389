using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2.Strategies;

namespace GameEngine2
{
	/// <summary>
	/// Runs one sequence at a time: eCall steps start without blocking, eWait steps block, and the
	/// sequence ends after every started call has finished.
	/// </summary>
	public class SequenceProcessor : MonoBehaviour
	{
		protected int ElementsToProcess;
		protected int ElementsProcessed;
		
		private Dictionary<SingleSequenceViewModel, Coroutine> coRoutinesStarted = new Dictionary<SingleSequenceViewModel, Coroutine>();
		
		/// <summary>
		/// Processes the single sequence view model this function launches from the states.
		/// </summary>
		/// <param name="sequence">Sequence.</param>
		public void processSequence(SequenceViewModel sequence)
		{
			StartCoroutine(coProcessSequence(sequence));
		}

		public IEnumerator coProcessSequence(SequenceViewModel sequence)
		{
			// A failed network event stops the sequence at every checkpoint; steps already started
			// keep running.
			if (NetworkController.GetInstance().lastEventDidFail)
			{
				yield break;
			}
			
			//make sure our data is clear if we somehow are still running this sequence
			coRoutinesStarted.Clear();
			ElementsToProcess = 0;
			ElementsProcessed = 0;
			
			foreach (SingleSequenceViewModel sequenceElement in sequence.sequenceList)
			{
				sequenceElement.isStarted = false;
				sequenceElement.isCompleted = false;
			}
			
			int internalCount = 0;
			foreach (SingleSequenceViewModel sequenceElement in sequence.sequenceList)
			{
				if (NetworkController.GetInstance().lastEventDidFail)
				{
					yield break;
				}

				switch (sequenceElement.evaluationType)
				{
				case EvaluationType.eCall:
					Coroutine co = sequenceElement.callMethod();
					//if we want to guarantee the order that things are called we can use the nested coroutines
					//So that each item set is wait until the last one is done in the Call style

					if(co != null)
					{
						// Counting happens inside this coroutine, so ElementsToProcess rises as
						// soon as StartCoroutine runs it up to its first yield.
						StartCoroutine(coAssureCoroutinesComplete(new KeyValuePair<SingleSequenceViewModel, Coroutine>(sequenceElement, co)));
					}
					
					internalCount++;
					break;
				case EvaluationType.eWait:
					Coroutine retCo = sequenceElement.callMethod();
					if (retCo != null)
					{
						sequenceElement.isStarted = true;
						yield return retCo;		
						sequenceElement.isCompleted = true;
					}
					else
					{
						sequenceElement.isCompleted = true;
					}
					break;
				}	
			}
			
			// Waits for every non-blocking coroutine; non-coroutine calls are never counted here.
			while (ElementsProcessed < ElementsToProcess)
			{
				if (NetworkController.GetInstance().lastEventDidFail)
				{
					yield break;
				}
				yield return null;
			}
			
			yield return null;
		}
		
		/// <summary>
		/// Only decrements through completion; if a wrapped coroutine is stopped, ElementsProcessed
		/// never catches up and the wait above never ends.
		/// </summary>
		protected IEnumerator coAssureCoroutinesComplete(KeyValuePair<SingleSequenceViewModel, Coroutine> co)
		{
			ElementsToProcess++;
			co.Key.isStarted = true;
			yield return co.Value;		
			co.Key.isCompleted = true;
			ElementsProcessed++;
		}
	}
}
