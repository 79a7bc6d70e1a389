using GameEngine2;
using DorveRo.MyVegas.Mobile.Meta;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.MetaFeature.ProgressivePlatform
{
    /// <summary>
    /// Replaces the value of the textElement with the min bet
    /// of the progressive level
    /// </summary>
    class ReplaceTextElementMinProgressiveLevel : MonoBehaviour
    {
        /// <summary>
        /// The text element that contains the value
        /// to be replaced.
        /// </summary>
        public tk2dTextMesh textMesh;

        /// <summary>
        /// The value to be replaced
        /// </summary>
        public string valueToReplace;

        /// <summary>
        /// Code to replace the value
        /// </summary>
        void Awake()
        {
            // An empty valueToReplace is skipped, since string.Replace throws on an empty old
            // value.
            if (textMesh != null && valueToReplace != null && valueToReplace != string.Empty)
            {
                string value = textMesh.text;
                if (value != string.Empty)
                {
                    //Get game progressive data
                    if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
                    {
                        //Get the min bet values for the game
                        List<int> minbets =
                            MetaControllers.GetInstance().ProgressiveController.getProgressiveMinBet();
                        if (minbets.Count > 0)
                        {
                            //Format the number, so we can have things like 2M, 2K, 2B.
                            var formattedMinBet = NumberFormatter.FormatNumber(minbets[0], NumberFormatter
                                .FORMATTING.SHORT);
                            value = value.Replace(valueToReplace, formattedMinBet);
                            tk2dTextMeshUtils.SetText(textMesh, value);
                        }
                    }
                }
            }
        }
    }
}
