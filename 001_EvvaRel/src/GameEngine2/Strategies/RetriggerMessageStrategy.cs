/*
 * Shows a free-spin retrigger message only when the component model reports "FreeSpinState" as
 * triggered and the FreeSpinStateModelStrategy holds a returnedFreeSpins value. ShowMessage reads
 * that count and, when it is 1 and a single-retrigger text is set, shows that text. Otherwise it
 * puts the short-formatted count into MessageText in place of "<total>". Finding the meshes and
 * hiding them are inherited from MessageStrategy.
 */
using GameEngine2;
using GameEngine2.ModelStrategies;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
    [AddComponentMenu("GameEngine2/TextStrategies/Messaging/RetriggerMessageStrategy")]
    public class RetriggerMessageStrategy : MessageStrategy
    {
        /// <summary>
        /// Determines if a re-trigger occurred. returns -1 if there was not a retrigger.
        /// </summary>
        protected int GetTotalRetriggerAmount()
        {
            // Without the FreeSpinState trigger, the model is not consulted at all and the result
            // is -1.
            if (EvaluateRetriggerComponent())
            {
                FreeSpinStateModelStrategy fsModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty, true);
                if (fsModel != null)
                {
                    if (fsModel.returnedFreeSpins != null)
                    {
                        // A returned count of 0 is passed through like any other value; only -1
                        // marks the absence of a retrigger.
                        return (int)fsModel.returnedFreeSpins;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Evaluates the retrigger component.
        /// </summary>
        protected bool EvaluateRetriggerComponent()
        {
            return GE2GameManager.GetInstance().GameModel.ComponentModel.getTriggered("FreeSpinState");
        }

        /// <summary>
        /// The single retrigger message declared in the prefab
        /// </summary>
        /// <value>The message text.</value>
        protected string singleRetriggerMessageText = string.Empty;

        /// <summary>
        /// Gets or sets the single retrigger message.
        /// </summary>
        /// <value>The single retriggermessage.</value>
        public string SingleRetriggerMessageText
        {
            get
            {
                return singleRetriggerMessageText;
            }
            set
            {
                singleRetriggerMessageText = value;
            }
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <returns>handled ok.</returns>
        /// <remarks>Inherited By AMessageStrategy</remarks>
        public override IEnumerator ShowMessage()
        {
            if ((TextMesh == null) && (TextMeshPro == null))
            {
                System.Diagnostics.Trace.TraceError("[ShowMessage] Text Mesh has no valid reference.");
                yield break;
            }

            int retriggerAmount = GetTotalRetriggerAmount();
            if (retriggerAmount == -1)
            {
                // When there is no count, the meshes are left untouched, so they keep whatever
                // visibility they already had.
                yield break;
            }

            string message = string.Empty;
            // For example, a count of 1 with SingleRetriggerMessageText set shows that text as it
            // is. A count of 1 with an empty single text, or a count of 3, uses MessageText with
            // "<total>" replaced by the formatted count.
            if ((retriggerAmount == 1) && (SingleRetriggerMessageText != string.Empty))
            {
                message = SingleRetriggerMessageText;
            }
            else
            {
                message =  MessageText.Replace ("<total>", NumberFormatter.FormatNumber (retriggerAmount, NumberFormatter.FORMATTING.SHORT, 2));
            }

            if (TextMesh != null)
            {
                tk2dTextMeshUtils.SetText(TextMesh, message);
                TextMesh.gameObject.SetActive(true);
            }

            if (TextMeshPro != null)
            {
                TextMeshPro.SetText (message);
                TextMeshPro.gameObject.SetActive (true);
            }

            yield return null;
        }
    }
}
