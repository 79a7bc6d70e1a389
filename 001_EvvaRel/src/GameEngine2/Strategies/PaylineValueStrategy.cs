using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace GameEngine2.Strategies
{

    /// <summary>
    /// This class will handle processing 
    /// </summary>
    internal class PaylineValueStrategy : AWinCyclerSubStrategy
    {
        #region Protected Methods
    
        #endregion

        #region Fields

        /// <summary>
        ///  This is used to stop payline mask animation when payline show is called
        /// </summary>
        protected Coroutine  coPaylineTrace;

        /// <summary>
        /// This paylineObject that will actually show payline values on each active symbol
        /// </summary>
        protected GameObject paylineValueInstance;

        /// <summary>
        /// This value will hold the pre-processed payline Information
        /// </summary>
        protected List<List<int>> parsedPaylines;


        /// <summary>
        /// Cached Symbol List for symbols
        /// </summary>
        protected List<GameObject> symbols = new List<GameObject>();
        #endregion

        #region Editor Fields

        /// <summary>
        /// Thie variable will hold the parent gameObject of paylines
        /// </summary>
        protected GameObject paylineObject;

        /// <summary>
        /// Layer on which to show the paylines
        /// </summary>
        protected float zDepth;

        #endregion

        #region Special Settings

        /// <summary>
        /// Thi Value will hold the name of the bonus symbol. This name is needed to highlight bonus symbols
        /// </summary>
        protected string bonusSymbolName = "Bonus";

        /// <summary>
        /// This name is used to get the effect prefab from the bundle
        /// </summary>
        protected string effectBundleName = "main";

        /// <summary>
        /// This name is used to get the effect prefab from the bundle
        /// </summary>
        protected string effectPathName = "prefabs/widgets/ChipWinSmall";

        #endregion

        #region Inherited Methods

        public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime)
        {
            SlotReelStrategies = slotReelStrategies;
            ResolveSpeed = resolveSpeed;
            WaitTime = waitTime;

            // A single shared popup instance is reused for every payline.
            yield return GameObjectUtilities.BuildGameObject(EffectBundleName, EffectPathName, 
                delegate(GameObject returnValue)
                {
                    if(returnValue != null)
                    {
                        paylineValueInstance = returnValue;
                    }
                },
                parent: paylineObject,
                layerName: GameObjectUtilities.LAYER.Payline);

            if(paylineValueInstance != null)
            {
                // The popup is moved to layer 16, overriding the Payline layer given to
                // BuildGameObject above.
                paylineValueInstance.layer = 16;
                paylineValueInstance.transform.localPosition = new Vector3(0, 0, 0);
                paylineValueInstance.SetActive(false);
            }

            if (GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines != null)
            {
                parsedPaylines = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;
            }
        }

        /// <summary>
        /// This game Object holds all the paylines
        /// </summary>
        public GameObject PaylineObject
        {
            get
            {
                return paylineObject;
            }
            set
            {
                paylineObject = value;
            }
        }

        /// <summary>
        /// Evaluation Type that will be used on the current stage
        /// </summary>
        protected string evalType { get; set; }
        public override string EvalType
        {
            get { return evalType; }
            set
            {
                evalType = value;
            }
        }

        /// <summary>
        /// ResolveSpeed that will be used to animate the processed symbols
        /// </summary>
        protected float resolveSpeed { get; set; }
        public override float ResolveSpeed
        {
            get { return resolveSpeed; }
            set
            {
                resolveSpeed = value;
            }
        }

        /// <summary>
        /// WaitTime that will be used between each payline cycles
        /// </summary>
        protected float waitTime { get; set; }
        public override float WaitTime
        {
            get { return waitTime; }
            set
            {
                waitTime = value;
            }
        }

        /// <summary>
        /// Thi Value will hold the name of the bonus symbol. This name is needed to highlight bonus symbols
        /// </summary>
        public override string BonusSymbolName
        {
            get
            {
                return bonusSymbolName;
            }
            set
            {
                bonusSymbolName = value;
            }
        }

        /// <summary>
        /// This value will set the zDepth of the effect object Instance
        /// </summary>
        public float ZDepth
        {
            get
            {
                return zDepth;
            }
            set
            {
                zDepth = value;
            }
        }

        /// <summary>
        /// This property will set the bundle name from where to obtain the effects
        /// </summary>
        public string EffectBundleName
        {
            get
            {
                return effectBundleName;
            }
            set
            {
                effectBundleName = value;
            }
        }

        /// <summary>
        /// This property will set the path name from where to obtain the effects
        /// </summary>
        public string EffectPathName
        {
            get
            {
                return effectPathName;
            }
            set
            {
                effectPathName = value;
            }
        }

        public override IEnumerator ShowOutcomes()
        {
            yield return null;
        }

        public override IEnumerator HideOutcomes()
        {
            yield return null;
        }

        public override IEnumerator EndCycleOutcomes()
        {
            if (coPaylineTrace != null)
            {
                StopCoroutine(coPaylineTrace);
            }
            // Assumes Init loaded the popup prefab.
            paylineValueInstance.SetActive(false);
            yield return null;
        }

        public override IEnumerator CyclePaylineOutcome(long[] winParameters)
        {
            // The handle is kept so EndCycleOutcomes can stop a trace midway.
            coPaylineTrace = StartCoroutine(TraceSinglePayline((int)winParameters[0], winParameters[1], (int)winParameters[2]));
            yield return coPaylineTrace;
        }

        #region Highlight Bonus Symbols

        public override IEnumerator ShowBonusHighlight()
        {
            yield return null;
        }

        public override IEnumerator HideBonusHighlight()
        {
            yield return null;
        }
        #endregion

        #endregion
        #region public Methods

        /// <summary>
        /// This method will trace the payline
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator TraceSinglePayline(int paylineIndex, long paylinePay, int paylineMask)
        {
            List<int> symbolIndecies = parsedPaylines[paylineIndex];
            symbols.Clear();

            // Iterate Reel Contribution
            for (int reelValue = 0; reelValue < symbolIndecies.Count; reelValue++)
            {
                // A reel is the stop reel when its mask bit is set and the next reel's bit is
                // clear. Example: mask 7 (reels 0 to 2) places the amount on reel 2.
                if (((paylineMask & (1 << reelValue)) >> reelValue) == 1 &&
                    ((paylineMask & (1 << (reelValue + 1))) >> (reelValue + 1)) == 0) // Find the Reel On Which to stop
                {
                    ASlotSymbolStrategy symbolObject = SlotReelStrategies[reelValue].GetSlotSymbol(symbolIndecies[reelValue]);
                    GameObject symbolGo = symbolObject.SlotSymbolObject;

                    paylineValueInstance.transform.position = new Vector3(symbolGo.transform.position.x, symbolGo.transform.position.y, zDepth);
                    // Sets the world x and y first, then reapplies zDepth as a local z so depth is
                    // relative to the parent.
                    paylineValueInstance.transform.localPosition = new Vector3(paylineValueInstance.transform.localPosition.x, paylineValueInstance.transform.localPosition.y, zDepth); 
                    tk2dTextMeshUtils.SetText(GameObjectUtils.GetChildGameObjectByName(paylineValueInstance, "ChipWinAmount").GetComponent<tk2dTextMesh>(),
                        NumberFormatter.FormatNumber(paylinePay, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));

					// Animate the amount
					paylineValueInstance.transform.localScale = Vector3.zero;
                    // The popup starts at zero scale and grows to full size over 0.1 seconds.
                    paylineValueInstance.transform.scaleTo(0.1f, new Vector3(1f, 1f, 1f));

                    paylineValueInstance.SetActive(true);
                }
                // Every reel waits an equal share, whether or not it is the stop reel. The whole
                // sweep therefore takes resolveSpeed seconds; for example, 1 second over 5 reels
                // is 0.2 seconds each.
                yield return new WaitForSeconds(resolveSpeed / symbolIndecies.Count * 1f);
            }

            // Waiting for the User To Absorb
            float cutWaitTime = (WaitTime - (resolveSpeed * 1f - resolveSpeed)) / 2f;
            yield return new WaitForSeconds(cutWaitTime);

            paylineValueInstance.SetActive(false);

            yield return new WaitForSeconds(cutWaitTime);
        }

        #endregion
    }
}
