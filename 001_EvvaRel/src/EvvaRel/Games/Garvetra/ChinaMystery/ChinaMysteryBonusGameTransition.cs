/*
 * Fades a Shroud sprite in and out around a China Mystery bonus-game transition. Awake finds the
 * Shroud child. PrepareToLoad runs coShowTransition, which tweens the Shroud's alpha to 1 over 1
 * s. coEndTransition tweens it back to 0 over 1 s and then runs the base end step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
    public class ChinaMysteryBonusGameTransition : BonusGameTransition
    {
        public GameObject Shroud;

        #region MonoBehaviour

        protected override void Awake()
        {
            Shroud = transform.Find("Shroud").gameObject;
        }

        #endregion


        #region CoreMechanic

        protected override IEnumerator PrepareToLoad()
        {
            yield return StartCoroutine(coShowTransition());
        }

        /// <summary>
        /// Share status updates are turned off for this transition.
        /// </summary>
        protected override void UpdateShareStatus()
        {
            return;
        }

        public override IEnumerator coShowTransition()
        {
            yield return StartCoroutine(tk2dSpriteUtils.AlphaTweenTo((tk2dBaseSprite)Shroud.GetComponent<tk2dSprite>(), 1f, 1f));
        }

        /// <summary>
        /// Waits one frame, then destroys the transition's parent object, which takes this
        /// component with it.
        /// </summary>
        public override IEnumerator coHideTransition()
        {
            yield return null;
           Destroy(transform.parent.gameObject);
        }

        public override IEnumerator coEndTransition()
        {
            yield return StartCoroutine(tk2dSpriteUtils.AlphaTweenTo((tk2dBaseSprite)Shroud.GetComponent<tk2dSprite>(), 0f, 1f));
            yield return StartCoroutine(Base_BonusGameTransition_coEndTransition());
        }
        
        #endregion
    }
}
