/*
 * Writes one line of text into every tk2dTextMesh among its text assets. The parameters are joined
 * with spaces, and any parameter starting with '#' is replaced by a live free-spin value.
 * EvaluateEnum resolves those tokens to either the number of free spins remaining or the total
 * free-spin win in short format. Tokens it cannot resolve are kept as written.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;


namespace GameEngine2.Strategies
{
    internal class SetFreeSpinTextAssetStrategy : ASetTextAssetStrategy
    {
        protected List<GameObject> textAssets = null;

        /// <summary>
        /// Token names after the '#' must match these members exactly, because Enum.Parse is called
        /// here without ignoring case.
        /// </summary>
        private enum eFreeSpinDynamicText { eNumFreeSpins, eWinAmount };
        public SetFreeSpinTextAssetStrategy()
        {
        }

        protected string EvaluateEnum(string value)
        {
            string retStr = value;

            // This drops the leading '#'; "#eWinAmount" becomes "eWinAmount".
            string parsed = value.Remove(0, 1);

            try
            {
                // Enum.Parse also accepts numbers. "#0" resolves to eNumFreeSpins, while "#7"
                // parses without error but matches no case, so the original text is kept.
                eFreeSpinDynamicText enumVal = (eFreeSpinDynamicText)Enum.Parse(typeof(eFreeSpinDynamicText), parsed);

                switch (enumVal)
                {
                    case eFreeSpinDynamicText.eNumFreeSpins:
                        {
                            int freeSpinsRemaining = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsRemaining", 0);
                            // A count of 0 falls back to returnedFreeSpins on the
                            // FreeSpinStateModelStrategy, when that model exists and holds a
                            // value; otherwise 0 is shown.
                            if (freeSpinsRemaining == 0)
                            {
                                FreeSpinStateModelStrategy model = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty);
                                if (model != null)
                                {
                                    if (model.returnedFreeSpins.HasValue)
                                    {
                                        freeSpinsRemaining = model.returnedFreeSpins.Value;
                                    }
                                }
                            }
                            retStr = freeSpinsRemaining.ToString();
                        }
                        break;
                    case eFreeSpinDynamicText.eWinAmount:
                        {
                            long freeSpinWinAmount = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("FreeSpinTotalWinAmount", (long)0);
                            retStr = NumberFormatter.FormatNumber(freeSpinWinAmount, NumberFormatter.FORMATTING.SHORT, 2);
                        }
                        break;
                }
            }
            catch (System.ArgumentException argException)
            {

            }
            // Unknown names throw ArgumentException, which is caught above, so the token comes
            // back unchanged with its '#' included.
            return retStr;
        }

        public override List<GameObject> TextAssets
        {
            get { return textAssets; }
            set { textAssets = value; }
        }
        public override IEnumerator Set(string[] stringParams)
        {
            string textTo = string.Empty;

            if (stringParams.Length > 0)
            {
                int loopIndex = 0;
                foreach (string param in stringParams)
                {
                    if (loopIndex != 0)
                    {
                        textTo += " ";
                    }

                    // Example: ["Spins", "#eNumFreeSpins"] with 3 spins remaining yields "Spins
                    // 3".
                    if (param[0] == '#')
                    {
                        textTo += EvaluateEnum(param);
                    }
                    else
                    {
                        textTo += param;

                    }
                    ++loopIndex;
                }
            }

            foreach (GameObject textAsset in TextAssets)
            {
                tk2dTextMesh textComponent = textAsset.GetComponent<tk2dTextMesh>();
                if (textComponent != null)
                {
                    // maxChars is sized to the string's length so the mesh holds the whole text,
                    // and Commit then applies it. Assets without a tk2dTextMesh are skipped.
                    textComponent.maxChars = textTo.Length;
                    textComponent.text = textTo;
                    textComponent.Commit();
                }
            }

            yield return null;
        }

    }
}
