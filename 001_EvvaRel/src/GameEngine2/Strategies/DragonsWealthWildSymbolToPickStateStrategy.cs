/*
 * Switches which wild-symbol animation and which multiplier dragon object are shown when a pick
 * state is entered or left. Each switch first runs the object list's SetActive with "false" over
 * all objects and the previously shown state. It then chooses a new state: from PickedItemIndex if
 * the network helper stored one, else from the picked free-spin count through SpinCountToIndex,
 * else the default. lastAnimationState carries the shown state between calls, so the next switch
 * deactivates exactly what was shown. Init must run before Reset so that lastAnimationState starts
 * from the default.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    // Forces set specific game object of multiplier instead of the multiply of the number of the game objects set
	// to `true´ to be set active
	// Set `true´ following the symbol game object list
	// when entering the pick state, and `false´ when leaving the pick state
	class DragonsWealthWildSymbolToPickStateStrategy : AViewStrategy
	{
        protected string defaultAnimationState;
        /// <summary>
        /// A count's position in this list is its index into AnimationStates. Example: {8,12,20}
        /// with states {"A","B","C"} maps 12 spins to "B".
        /// </summary>
        protected List<int> spinCountToIndex;
        protected List<string> spinMultiplierToIndex;
        protected List<string> animationStates;
		protected GameObjectListStrategy gameObjectList;
        protected GameObjectListStrategy multiplierDragonsParent;

		protected string lastAnimationState;
        protected List<List<string>> spinMultipliersArrayMap = new List<List<string>>();
        public string DefaultAnimationState { get { return defaultAnimationState; } set { defaultAnimationState = value; } }
        public List<int> SpinCountToIndex { get { return spinCountToIndex; } set { spinCountToIndex = value; } }
        public List<string> SpinMultiplierToIndex { get { return spinMultiplierToIndex; } set { spinMultiplierToIndex = value; } }
        public List<string> AnimationStates { get { return animationStates; } set { animationStates = value; } }
		public GameObjectListStrategy GameObjectList { get { return gameObjectList; } set { gameObjectList = value; } }
        public GameObjectListStrategy MultiplierDragonsParent { get { return multiplierDragonsParent; } set { multiplierDragonsParent = value; } }

        /// <summary>
        /// Activates only the dragon whose name, prefixed with "WILD/", equals the given state, and
        /// deactivates every other one. Example: an object named "Dragon3" is active only for
        /// "WILD/Dragon3".
        /// </summary>
        protected void SetCloudMultiplierGameObjectActive(string name)
        {
            foreach (GameObject multiplierDragon in MultiplierDragonsParent.GameObjects)
            {
                string multiplierDragonName = "WILD/" + multiplierDragon.name;
                if (multiplierDragonName.CompareTo(name)==0)
                {
                    multiplierDragon.SetActive(true);
                }
                else
                {
                    multiplierDragon.SetActive(false);
                }
            }

        }

        protected string GetAnimationNameFromData(int freeSpinCount, int[] freeSpinMultipliers)
        {
            string animationName = DefaultAnimationState;
            int freeSpinCountIndex = SpinCountToIndex.IndexOf(freeSpinCount);
            // Falls back to DefaultAnimationState when the count is not listed or AnimationStates
            // is too short for its index.
            if (freeSpinCountIndex != -1 && AnimationStates != null && AnimationStates.Count > freeSpinCountIndex)
            {
                animationName = AnimationStates[freeSpinCountIndex];
            }
            return animationName;
        }

		protected IEnumerator SetSymbolGameObjectActive(bool state)
		{
			if (gameObjectList == null)
			{
				yield break;
            }

			// The same array is passed to the list twice: first with "false" and the old state,
			// then with "true" and the new state. Both passes give a start of "0" and the object
			// count.
			string[] animationInfo = new string[4];
			animationInfo[0] = "false";
			animationInfo[1] = "0";
			animationInfo[2] = gameObjectList.GameObjects.Count.ToString();
			animationInfo[3] = lastAnimationState;

			yield return StartCoroutine(gameObjectList.SetActive(animationInfo));
			
			animationInfo[0] = "true";

            int? pickIndex = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int?>("PickedItemIndex", null);

			if (pickIndex.HasValue)
			{
				// A stored pick position takes priority over the counts, so AnimationStates must
				// have an entry for every display position that can be picked.
				animationInfo[3] = AnimationStates[pickIndex.Value];
			}
			else
			{
				if (state)
				{
					object freeSpin = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<string>("PickedFreeSpinsCount", null);
                    object _freeSpinMultipliers = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int[]>("FreeSpinMultipliers", null);

					// If either key is missing the coroutine stops after the deactivation pass.
					// Nothing is reactivated, and lastAnimationState keeps the old state.
					if (freeSpin == null ||_freeSpinMultipliers==null)
					{
						yield break;
                    }

					// PickedFreeSpinsCount is stored as a string by the free-spin model strategy
					// and must parse as an integer.
					int freeSpinAmount = int.Parse((string)freeSpin);
					
					animationInfo[3] = GetAnimationNameFromData(freeSpinAmount, (int[])_freeSpinMultipliers);
				}
				else
				{
				    animationInfo[3] = DefaultAnimationState;
				}
			}
            // Saved before activation so the next call's first pass deactivates this state.
            lastAnimationState = animationInfo[3];
            SetCloudMultiplierGameObjectActive(lastAnimationState);

            yield return StartCoroutine(gameObjectList.SetActive(animationInfo));
		}

		public IEnumerator Init()
		{
            lastAnimationState = DefaultAnimationState;
            // Each comma-separated entry becomes one list in spinMultipliersArrayMap. Calling Init
            // again appends the entries a second time.
            foreach (string multiplierItem in SpinMultiplierToIndex)
            {
                List<string> multiplierArray = new List<string>(multiplierItem.Split(','));
                spinMultipliersArrayMap.Add(multiplierArray);
            }
			yield return StartCoroutine(SetSymbolGameObjectActive(true));
		}
		
		public IEnumerator Reset()
		{
			// With false and no stored pick position, the default animation state is shown after
			// the current one is cleared.
			yield return StartCoroutine(SetSymbolGameObjectActive(false));
        }
	}
}
