/*
 * Drives a free-spin banner GameObject, which is hidden at init. The two show methods read a
 * returned free-spin count from a named free-spin state model. They enable only the child under
 * the counts container whose name is the value prefix followed by that count, then activate the
 * banner. The initial-trigger and retrigger paths differ only in which model name they look up. A
 * missing model or value gives -1, so all count children stay hidden unless one is literally named
 * with "-1" after the prefix.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using GameEngine2.Strategies;
using GameEngine2.ModelStrategies;
using Object = UnityEngine.Object;

namespace GameEngine2.Strategies
{
    public class GarvetraFreeSpinBannerMessageStrategy : AMessageStrategy
    {
        protected GameObject messageObject;
        /// <summary>
        /// Count child names are this prefix plus the count: "Value" and 5 give "Value5".
        /// </summary>
        protected string freeSpinValuePrefix = "Value";
        /// <summary>
        /// Name of the banner child that holds one child object per displayable count.
        /// </summary>
        protected string freeSpinCountsName = "FreeSpinCounts";
        /// <summary>
        /// Empty by default; passed as the model name in the initial-trigger count lookup.
        /// </summary>
        protected string freeSpinModelName = string.Empty;
        protected string retriggerFreeSpinModelName = string.Empty;

        public GarvetraFreeSpinBannerMessageStrategy() { }
        

        /// <summary>
        /// The banner starts hidden until one of the show methods activates it.
        /// </summary>
        public override IEnumerator Init()
        {
            yield return StartCoroutine(HideMessage());
        }

        protected int GetInitialTriggerFreeSpinCount()
        {
            FreeSpinStateModelStrategy model = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(FreeSpinModelName, string.Empty, true);
            if (model != null)
            {
                if (model.returnedFreeSpins.HasValue)
                {
                    return model.returnedFreeSpins.Value;
                }
            }

            // -1 stands for "no count available", yet the show methods still build a child name
            // from it.
            return -1;
        }

        protected int GetRetriggerFreeSpinCount()
        {
            // Same lookup as the initial trigger but with the retrigger model name, so the
            // retrigger banner can show a different count.
            FreeSpinStateModelStrategy model = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(RetriggerFreeSpinModelName, string.Empty, true);
            if (model != null)
            {
                if (model.returnedFreeSpins.HasValue)
                {
                    return model.returnedFreeSpins.Value;
                }
            }

            return -1;
        }

        /// <summary>
        /// GameObject to display
        /// </summary>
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

        public string FreeSpinModelName
        {
            get
            {
                return freeSpinModelName;
            }
            set
            {
                freeSpinModelName = value;
            }
        }

        public string RetriggerFreeSpinModelName
        {
            get
            {
                return retriggerFreeSpinModelName;
            }
            set
            {
                retriggerFreeSpinModelName = value;
            }
        }

        /// <summary>
        /// Hides message
        /// </summary>
        public override IEnumerator HideMessage()
        {
            // The null check lets the strategy run without a banner assigned; the coroutine then
            // only yields one frame.
            if (MessageObject != null)
            {
                MessageObject.SetActive(false);
            }
            yield return null;
        }

        /// <summary>
        /// Shows nessage
        /// </summary>
        public override IEnumerator ShowMessage()
        {
            if (MessageObject != null)
            {
                MessageObject.SetActive(false);
            }
            yield return null;
        }

        public IEnumerator ShowInitialTriggerMessage()
        {
            int freeSpinsCount = GetInitialTriggerFreeSpinCount();
           
            if (MessageObject != null)
            {
                // Transform.FindChild matches a direct child by name, or a path separated by '/'.
                Transform countsTransform = MessageObject.transform.FindChild(FreeSpinCountsName);

                if (countsTransform != null)
                {
                    // Every count child is hidden first, so a count shown earlier does not stay
                    // visible next to the new one.
                    foreach(Transform childTransform in countsTransform)
                    {
                        childTransform.gameObject.SetActive(false);
                    }
                    
                    // With prefix "Value" and 8 free spins this looks for "Value8". If no such
                    // child exists, all counts stay hidden but the banner is still shown.
                    Transform countValueTransform = countsTransform.FindChild(freeSpinValuePrefix + freeSpinsCount);
                    if (countValueTransform != null)
                    {
                        countValueTransform.gameObject.SetActive(true);
                    }
                }

                // The banner is activated even when the counts container is not found.
                MessageObject.SetActive(true);
            }
            yield return null;
        }

        public IEnumerator ShowRetriggerMessage()
        {
            // Same steps as the initial-trigger message, with the count taken from the retrigger
            // model.
            int freeSpinsCount = GetRetriggerFreeSpinCount();
           
            if (MessageObject != null)
            {
                Transform countsTransform = MessageObject.transform.FindChild(FreeSpinCountsName);

                if (countsTransform != null)
                {
                    foreach (Transform childTransform in countsTransform)
                    {
                        childTransform.gameObject.SetActive(false);
                    }

                    Transform countValueTransform = countsTransform.FindChild(freeSpinValuePrefix + freeSpinsCount);
                    if (countValueTransform != null)
                    {
                        countValueTransform.gameObject.SetActive(true);
                    }
                }

                MessageObject.SetActive(true);
            }

            yield return null;
        }

        /// <summary>
        /// Does nothing; counts are shown by enabling child objects, not by setting text.
        /// </summary>
        public override void SetTextMesh()
        {
        }
    }
}
