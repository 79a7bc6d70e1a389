/*
 * Shows the game-over dialog for this slot game, with the earned stars for each level and a
 * free-spin message set by callers. coAnimateIn resets the scale, moves the whole hierarchy to
 * layer 16 and raises the dialog-opened event. It then slides the body to InPosition with a
 * BackOut ease and signals completion. coAnimateOut slides it to OutPosition with BackIn and then
 * signals completion.
 */
namespace EvvaRel.Games.ValraVex
{
  using EvvaRel.Framework;
  using System.Collections;
  using System.Diagnostics;
  using UnityEngine;
  using System.Collections.Generic;

    public class ValraVexGameOverDialog : Dialog
    {
        #region private variables

        private const string FreeSpinMessageFormat = "{0} FREE SPINS";
        private readonly Vector3 InPosition = Vector3.zero;
        /// <summary>
        /// Exit target for the body: 1000 units above the local origin that InPosition marks.
        /// </summary>
        private readonly Vector3 OutPosition = new Vector3(0, 1000, 0);
        #endregion

        [SerializeField]
        private List<GameObject> LevelObjects = new List<GameObject>();

        protected override IEnumerator coAnimateIn()
        {
            //Put dialog content on Canvas layer
            bodyTransform.localScale = Vector3.one;
            CameraUtils.SetLayerRecursively(this.gameObject, 16);

            //Send this event out so that canvas content can pause their animations / processes
            EventManager.OnDialogOpened(this);

            TimeManager.GetInstance().PauseGameTime(false);
            base.gameObject.SetActive(true);

            //Move in
            if (bodyTransform != null)
            {
              var tween = bodyTransform.localPositionTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, InPosition, false);
              tween.easeType = GoEaseType.BackOut;
              // Waiting here holds back OnAnimateInComplete until the slide ends; without a body
              // it is called at once.
              yield return StartCoroutine(tween.waitForCompletion());
            }

            OnAnimateInComplete();
        }

        protected override IEnumerator coAnimateOut()
        {
            TimeManager.GetInstance().PauseGameTime(false);

            //Move
            if (bodyTransform != null)
            {
                var tween = bodyTransform.localPositionTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, OutPosition, false);
                tween.easeType = GoEaseType.BackIn;
                yield return StartCoroutine(tween.waitForCompletion());
            }

            OnAnimateOutComplete();
        }

        /// <summary>
        /// Expects one star count per LevelObjects entry, in the same order, or it logs an error
        /// and changes nothing. For level i it activates children star1..starN with N =
        /// levelStars[i]. For example, {2,0,3} lights star1–2, then none, then star1–3. Missing
        /// children are skipped and no star is ever switched off here.
        /// </summary>
        public void SetStars(ref int[] levelStars)
        {
            if (levelStars.Length != LevelObjects.Count)
            {
                Trace.TraceError("Incorrect Levels configured! There are " + LevelObjects.Count + " LevelObjects!");
                return;
            }


            for (int i = 0; i < levelStars.Length; ++i)
            {
                for (int j = 0; j < levelStars[i]; ++j)
                {
                    var starTransform = LevelObjects[i].transform.FindChild("star" + (j + 1));
                    if (starTransform != null)
                    {
                        starTransform.gameObject.SetActive(true);
                    }
                }
            }
        }

        public void SetFreeSpins(int freeSpins)
        {
            // For example, 5 gives "5 FREE SPINS".
            SetMessage(false, string.Format(FreeSpinMessageFormat, freeSpins), null);
        }
    }
}
