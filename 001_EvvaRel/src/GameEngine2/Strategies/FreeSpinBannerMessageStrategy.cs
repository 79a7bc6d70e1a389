using GameEngine2;
using GameEngine2.ModelStrategies;
using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// Shows a free-spin banner by enabling one child under a counts container whose name is the
    /// value prefix plus the spin count, e.g. "Value" and 10 give "Value10".
    /// </summary>
    [AddComponentMenu("GameEngine2/TextStrategies/Messaging/FreeSpinBannerMessageStrategy")]
    public class FreeSpinBannerMessageStrategy : AMessageStrategy
    {
        /// <summary>
        /// The message display object container.
        /// </summary>
        protected GameObject messageObject;
        /// <summary>
        /// The message free spins container.
        /// </summary>
        protected string freeSpinValuePrefix = "Value";
        /// <summary>
        /// The message free spins container.
        /// </summary>
        protected string freeSpinCountsName = "FreeSpinCounts";

        /// <summary>
        /// Initializes the message strategy..
        /// </summary>
        /// <returns>The init.</returns>
        /// <remarks>Inherited By AViewStrategy</remarks>
        public override IEnumerator Init()
        {
            yield return StartCoroutine(HideMessage());
        }

        /// <summary>
        /// Determines if a re-trigger occurred. returns -1 if false.
        /// </summary>
        protected int GetInitialTriggerFreeSpinCount()
        {
            // Both count getters read the same model fields, so either returns the same count for
            // the same spin result.
            if (GE2GameManager.GetInstance().GameModel.ComponentModel.getTriggered("FreeSpinState"))
            {
                FreeSpinStateModelStrategy fsModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty, true);
                if (fsModel != null)
                {
                    if (fsModel.returnedFreeSpins != null)
                    {
                        return (int)fsModel.returnedFreeSpins;
                    }
                }
            }

            // -1 means no FreeSpinState trigger, no free-spin model or no returned count, and the
            // show methods then do nothing.
            return -1;
        }

        /// <summary>
        /// Determines if a re-trigger occurred. returns -1 if there was not a retrigger. Differs from the other method by name only for the purpose of dynamic coroutine disptach naming.
        /// </summary>
        protected int GetRetriggerFreeSpinCount()
        {
            if (GE2GameManager.GetInstance().GameModel.ComponentModel.getTriggered("FreeSpinState"))
            {
                FreeSpinStateModelStrategy fsModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty, true);
                if (fsModel != null)
                {
                    if (fsModel.returnedFreeSpins != null)
                    {
                        return (int)fsModel.returnedFreeSpins;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets or sets the message display object container.
        /// </summary>
        /// <value>The message display object container.</value>
        public override GameObject MessageObject
        {
            get
            {
                return messageObject;
            }
            set
            {
                messageObject = value;
            }
        }

        /// <summary>
        /// Gets or sets the message free spins prefix container.
        /// </summary>
        public string FreeSpinValuePrefix
        {
            get
            {
                return freeSpinValuePrefix;
            }
            set
            {
                freeSpinValuePrefix = value;
            }
        }

        /// <summary>
        /// Gets or sets the message free spins name container.
        /// </summary>
        public string FreeSpinCountsName
        {
            get
            {
                return freeSpinCountsName;
            }
            set
            {
                freeSpinCountsName = value;
            }
        }

        /// <summary>
        /// Hides the message.
        /// </summary>
        /// <returns>handled ok.</returns>
        /// <remarks>Inherited By AMessageStrategy</remarks>
        public override IEnumerator HideMessage()
        {
            if (MessageObject != null)
            {
                MessageObject.SetActive(false);
            }

            yield return null;
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <returns>handled ok.</returns>
        /// <remarks>Inherited By AMessageStrategy</remarks>
        public override IEnumerator ShowMessage()
        {
            // ShowMessage deactivates rather than activates the banner, so it only ever hides it;
            // the trigger methods below are the ones that make the banner visible.
            if (MessageObject != null)
            {
                MessageObject.SetActive(false);
            }

            yield return null;
        }

        #region retrigger strategy

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <returns>handled ok.</returns>
        public IEnumerator ShowInitialTriggerMessage()
        {
            int freeSpinsCount = GetInitialTriggerFreeSpinCount();
            if ((freeSpinsCount == -1) || (MessageObject == null))
            {
                yield break;
            }

            // Only a direct child with this exact name is found; if it is missing the banner stays
            // in its current state.
            Transform countsTransform = MessageObject.transform.FindChild(FreeSpinCountsName);
            if (countsTransform == null)
            {
                yield break;
            }

            // Every count child is turned off first so that a count left on from an earlier
            // trigger is not shown alongside the new one.
            foreach (Transform childTransform in countsTransform)
            {
                childTransform.gameObject.SetActive(false);
            }

            // If no child matches the count, for instance "Value7" when none exists, all counts
            // stay hidden but the banner itself is still activated.
            Transform countValueTransform = countsTransform.FindChild(FreeSpinValuePrefix + freeSpinsCount);
            if (countValueTransform != null)
            {
                countValueTransform.gameObject.SetActive(true);
            }

            MessageObject.SetActive(true);
            yield return null;
        }

        /// <summary>
        /// Shows the re-trigger message.
        /// </summary>
        /// <returns>handled ok.</returns>
        public IEnumerator ShowRetriggerMessage()
        {
            int freeSpinsCount = GetRetriggerFreeSpinCount();
            if ((freeSpinsCount == -1) || (MessageObject == null))
            {
                yield break;
            }

            // The retrigger path runs the same steps as the initial trigger, so both depend on the
            // same child naming in the prefab.
            Transform countsTransform = MessageObject.transform.FindChild(FreeSpinCountsName);
            if (countsTransform == null)
            {
                yield break;
            }

            foreach (Transform childTransform in countsTransform)
            {
                childTransform.gameObject.SetActive(false);
            }

            Transform countValueTransform = countsTransform.FindChild(FreeSpinValuePrefix + freeSpinsCount);
            if (countValueTransform != null)
            {
                countValueTransform.gameObject.SetActive(true);
            }
            
            MessageObject.SetActive(true);
            yield return null;
        }

        #endregion

        /// <summary>
        /// Sets the text mesh components..
        /// </summary>
        /// <remarks>Inherited By AMessageStrategy</remarks>
        public override void SetTextMesh()
        {

        }
    }
}
