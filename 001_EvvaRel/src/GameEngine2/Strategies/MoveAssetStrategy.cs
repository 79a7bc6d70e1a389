using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;


namespace GameEngine2.Strategies
{
	/// <summary>
	/// Moves every asset in MoveAssets to a position taken from MoveToLocations, either at once
	/// (Set) or with a GoKit tween (Do).
	/// </summary>
	internal class MoveAssetStrategy : AMoveAssetStrategy
    {
        protected List<GameObject> moveAssets = null;
        public override List<GameObject> MoveAssets 
        {
            get { return moveAssets; }
            set { moveAssets = value; }
        }

        protected List<GameObject> moveToLocations = null;
        public override List<GameObject> MoveToLocations 
        {
            get { return moveToLocations; }
            set { moveToLocations = value; }
        }

        public MoveAssetStrategy()
        {

        }

        public override IEnumerator Set(string[] stringParams)
        {
            // Defaults to the second location when no index is passed; an index at or past the end
            // of the list leaves the assets where they are.
            int MoveToIndex = 1;

            if (stringParams.Length > 0)
            {
                // int.Parse throws on text that is not a whole number, so the coroutine stops
                // before any asset moves.
                MoveToIndex = int.Parse(stringParams[0]);
            }

            foreach (GameObject moveAsset in MoveAssets)
            {
                if (moveToLocations.Count > MoveToIndex)
                {
                    moveAsset.transform.position = moveToLocations[MoveToIndex].transform.position;
                }
            }

            yield return null;
        }

        public override IEnumerator Do(string[] stringParams)
        {

            var duration = 0.0f;
            var moveToLocationIndex = 1;
            var moveFromLocationIndex = -1;
            var easetype = "BackOut";

            //The first entry is the amount of time the animation should run for
            if (stringParams.Length > 0)
            {
                duration = float.Parse(stringParams[0], CultureInfo.InvariantCulture);
            }

            //The second is the locationIndex that the animation needs to move the object to
            if (stringParams.Length > 1)
            {
                moveToLocationIndex = int.Parse(stringParams[1]);
            }

            //The third is the locationIndex that the animation should start from. If this is -1 then it should not overwrite the objects position before the animation triggers
            if (stringParams.Length > 2)
            {
                moveFromLocationIndex = int.Parse(stringParams[2]);
            }

            //The fourth is the name of the GoEaseType to use for the animation
            if (stringParams.Length > 3)
            {
                easetype = stringParams[3];
            }

            foreach (GameObject moveAsset in MoveAssets)
            {
                // A negative start index skips the jump, so the tween begins from wherever the
                // asset already is.
                if (moveFromLocationIndex >= 0 && moveToLocations.Count > moveFromLocationIndex)
                {
                    moveAsset.transform.position = moveToLocations[moveFromLocationIndex].transform.position;
                }

                // The target index has no range check here, unlike the start index, so it must be
                // within MoveToLocations.
                GoTween goTween = moveAsset.transform.positionTo(duration, moveToLocations[moveToLocationIndex].transform.position);

                try
                {
                    // The ease name must match a GoEaseType member exactly; an unknown name is
                    // logged and the tween plays with its default ease.
                    goTween.easeType = (GoEaseType)Enum.Parse(typeof(GoEaseType), easetype);
                }
                catch (ArgumentException argException)
                {
                    System.Diagnostics.Trace.TraceInformation("ScaleAssetStrategy - EaseType: ["+easetype+"] Not Defined in GoEaseType");
                }
                
                goTween.play();
            }

            // Waits out the tween so the next step in the flow starts after the movement finishes;
            // with no duration given it waits zero seconds.
            yield return new WaitForSeconds(duration);
        }
	}
}
