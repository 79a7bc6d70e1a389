/*
 * Reveals a string on this GameObject's tk2dTextMesh one character at a time, waiting a fixed
 * delay after each character, then calls a completion callback. A new Write stops the run in
 * progress before starting its own.
 */
using System;
using System.Collections;
using UnityEngine;

namespace EvvaRel.Games.CrystalPlanet
{
    public class Tk2dTextBoxTypewriter : MonoBehaviour
    {
        private IEnumerator ExistingWrite;

        public void Write(string LinesOfText, float delayBetweenLettersInSeconds, Action completeHandler)
        {
            if (gameObject.GetComponent<tk2dTextMesh>() != null)
            {
                if (ExistingWrite != null)
                {
                    StopCoroutine(ExistingWrite);
                }
                // Keeping the enumerator lets the next Write stop this run. A stopped run never
                // calls its completeHandler.
                StartCoroutine(ExistingWrite = coWrite(LinesOfText, delayBetweenLettersInSeconds, completeHandler));
            }
            else
            {
                System.Diagnostics.Trace.TraceError("Trying to use Tk2dTextBoxTypewriter without a Tk2dTextMesh.");
            }
        }

        IEnumerator coWrite(string LinesOfText, float Seconds, Action completeHandler)
        {
            var targetTextMesh = gameObject.GetComponent<tk2dTextMesh>();
            string tmpString = String.Empty;
            foreach (char c in LinesOfText.ToCharArray())
            {
                tmpString += c;
                targetTextMesh.text = tmpString;
                targetTextMesh.Commit();
                yield return new WaitForSeconds(Seconds);
            }
            // With an empty string the loop is skipped, so this runs at once inside Write.
            completeHandler();
        }
    }
}
