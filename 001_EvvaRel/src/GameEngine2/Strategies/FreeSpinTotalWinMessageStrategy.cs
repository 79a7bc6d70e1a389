/*
 * Shows the free-spin total win by reading a long stored under "FreeSpinTotalWinAmount" in the
 * game's writable model, putting it into the inherited MessageText and pushing the result to
 * whichever tk2d or TextMeshPro mesh is set. Finding the meshes and hiding them are inherited from
 * MessageStrategy, whose Init fills the meshes through SetTextMesh; if neither mesh is set,
 * ShowMessage logs an error and shows nothing.
 */
using GameEngine2;
using System;
using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
    [AddComponentMenu("GameEngine2/TextStrategies/Messaging/FreeSpinTotalWinMessageStrategy")]
    public class FreeSpinTotalWinMessageStrategy : MessageStrategy
    {
        /// <summary>
        /// Gets the total free spin win amount, internally calculated.
        /// </summary>
        protected virtual long GetTotalWinAmount()
        {
            return GE2GameManager.GetInstance ().GameModel.writableModel.GetTypedElement<long> ("FreeSpinTotalWinAmount", 0);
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

            // Every "<total>" in MessageText is replaced; if the tag is missing, the text is shown
            // unchanged.
            string message = MessageText.Replace ("<total>", NumberFormatter.FormatNumber (GetTotalWinAmount(), NumberFormatter.FORMATTING.SHORT, 2));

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
