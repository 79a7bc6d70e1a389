/*
 * Scales groups of GameObjects, either at once with Set or as a tween with Do, and takes all
 * settings as strings parsed with the invariant culture. Only x and y take the new value; z is
 * always set to 1. Do then waits for the parsed duration, so a caller that yields on it resumes
 * after the animation.
 */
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
    /// This base defines the contract shared with scale strategies: a list of assets plus Set and
    /// Do coroutines driven by string parameters.
    /// </summary>
    internal abstract class AScaleAssetStrategy : AViewStrategy
    {
        public abstract List<GameObject> ScaleAssets
        {
            get;
            set;
        }
        public abstract IEnumerator Set(string[] stringParams);
        public abstract IEnumerator Do(string[] stringParams);
    } 

    internal class ScaleAssetStrategy : AScaleAssetStrategy
    {
        protected List<GameObject> scaleAssets = null;
        

        public override List<GameObject> ScaleAssets 
        {
            get 
            {
                return scaleAssets;
            }
            set
            {
                scaleAssets = value;
            }
        }

        public ScaleAssetStrategy()
        {

        }

        public override IEnumerator Set(string[] stringParams)
        {
            // The scale defaults to 1 when no parameter is given; ["0.5"] sets each asset to (0.5,
            // 0.5, 1).
            float ScaleTo = 1.0f;

            if (stringParams.Length > 0)
            {
                ScaleTo = float.Parse(stringParams[0], CultureInfo.InvariantCulture);
            }

            foreach (GameObject scaleAsset in ScaleAssets)
            {
                scaleAsset.transform.localScale = new Vector3(ScaleTo, ScaleTo, 1.0f);
            }

            yield return null;
        }

        public override IEnumerator Do(string[] stringParams)
        {
            var duration = 0.0f;
            var scaleTo = 1.0f;
            // A negative scaleFrom means each asset starts the tween from its current scale.
            var scaleFrom = -1.0f;
            var easetype = "BackOut";

            //The first entry is the amount of time the animation should run for
            if (stringParams.Length > 0)
            {
                duration = float.Parse(stringParams[0], CultureInfo.InvariantCulture);
            }
            //The second is the amount the scale should to scale to, for 2x it should just be 2.0f
            if (stringParams.Length > 1)
            {
                scaleTo = float.Parse(stringParams[1], CultureInfo.InvariantCulture);
            }
            //The third is the amount the scale should be scaled from.  For 2x it should just be 2.0f
            if (stringParams.Length > 2)
            {
                scaleFrom = float.Parse(stringParams[2], CultureInfo.InvariantCulture);
            }
            if (stringParams.Length > 3)
            {
                easetype = stringParams[3];
            }

            // Example: ["0.5","2","0"] snaps each asset to scale 0, then tweens it toward 2 over
            // half a second with the default BackOut ease.
            foreach (GameObject scaleAsset in ScaleAssets)
            {
                if (scaleFrom >= 0)
                {
                    scaleAsset.transform.localScale = new Vector3(scaleFrom, scaleFrom, 1.0f);
                }

                GoTween goTween = scaleAsset.transform.scaleTo(duration, scaleTo);

                // If the name is not a GoEaseType member, Enum.Parse throws ArgumentException,
                // which is logged. The tween then keeps the ease it already had.
                try
                {
                    goTween.easeType = (GoEaseType)Enum.Parse(typeof(GoEaseType), easetype);
                }
                catch (ArgumentException argException)
                {
                    System.Diagnostics.Trace.TraceInformation("ScaleAssetStrategy - EaseType: [" + easetype + "] Not Defined in GoEaseType");
                }
                
                goTween.play();
            }

            // The wait uses the parsed duration, so with the default of 0 there is no timed wait.
            yield return new WaitForSeconds(duration);
        }
        
    }
}
