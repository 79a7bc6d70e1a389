/*
 * Coroutine strategy that forwards a string array to the game manager's event system, using the
 * first element as the event name and the rest as data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	public class EventDispatcherStrategy : AEventDispatcherStrategy
	{
        public EventDispatcherStrategy()
        {
        }

        /// <summary>
        /// Dispatch Event.
        /// </summary>
        public override IEnumerator DispatchEvent(string[] parameters)
        {
            // An empty array dispatches an event with an empty name and no data.
            string eventName = string.Empty;
			if (parameters.Length > 0) 
			{
                eventName = parameters[0];
            }
            List<string> eventData = new List<string>();
            // Starting at 1 keeps the name out of the data, so {"Win","5"} dispatches "Win" with
            // data ["5"].
            for (int i = 1; i < parameters.Length; ++i)
            {
                eventData.Add(parameters[i]);
            }
            GE2GameManager.GetInstance().Events.DispatchEvent(eventName, eventData);

			yield return null;
        }
    }
}
