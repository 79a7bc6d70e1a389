using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using EaseType = global::GoEaseType;
using EaseTypeFrame = global::GoEaseType;

namespace EvvaRel.Games.Melribex
{
    /// <summary>
    /// One step of a card's reveal tween: which side scales, to what scale, over how long, and an
    /// optional tag that fires effects at that step.
    /// </summary>
    [Serializable]
    public class ScaleAnimKeyFrame
    {
        public EaseType EasingType;
        public CardSide side = CardSide.Back;
        public float timeTo = 0.2f;
        public Vector3 scale = new Vector3(1, 1, 1);
        public string Tag = string.Empty;
    }


    /*MelribexFlipBonusCardRenderer: This class moderates the animation of MELRIBEX bonus cards with 
     * don't succumb to gravity (instead presenting themselves as boxes on a screen and 
     * flipping).
     */
    class MelribexFlipBonusCard : PickBonusCard
    {
        public GameObject bustedParticle;
        public GameObject collectParticle;
		public GameObject superCollectParticle;
        public GameObject winningsField;

        private GameObject cardFront;
        private GameObject cardBack;

   
        // The amount of monetary resource won, if any, from this collect card.
        private int winnings = 0;
        
        [UnityEngine.SerializeField]
        public List<ScaleAnimKeyFrame> scaleFrames = new List<ScaleAnimKeyFrame>();

        public bool ForceShowEffects;

        // whether the card is tweening forward and back for a flip
        private bool tweenRunning = false;

        // integer value (0,1,2) used to describe the result of this click (bust, collect, or supercollect)
        private int result = -1;

        /// <summary>
        /// Result starts at bust (0) after Initialize, so RevealCard always finds a valid result
        /// even if SetResult is never called.
        /// </summary>
        public override void Initialize(PickBonusSubView parentSubView, OnCardSelected cardSelected, int index)
        {
            base.Initialize(parentSubView, cardSelected, index);
            this.result = 0;
            cardBack = gameObject.transform.Find("back").gameObject;
        }

        // Sets the result of selecting this card as a bust (0), collect (1), or supercollect (2)
        // called when the spin result server response is received
        public void SetResult(int resultType, int winnings = 0)
        {
            this.winnings = winnings;
            result = resultType;

            cardFront = GameObjectUtils.AddAndPosition(this.resultCardPrefabs[resultType], gameObject);
        }

        // starts the tweens forward and back to flip the card back
        protected override IEnumerator CardDown()
        {
            tweenRunning = true;

            // Shrinks the back to 0.85 over 0.12s and waits the same time so RevealCard, which
            // polls tweenRunning, starts only after it ends.
            EaseType testType = EaseType.ExpoOut;
            cardBack.transform.scaleTo(0.12f, new Vector3(0.85f, 0.85f, 1), false).easeType = testType;
            yield return testType;
            yield return new WaitForSeconds(0.12f);
            tweenRunning = false;
        }

        // this function is called when a single card is being interrupted (skipped).  It needs to show its result before ending
        // if no result was set yet it picks a random one, then shows the front of the card without animation
        public void SetCardRevealed()
        {
            revealed = true;
            if(result == -1)
            {
                // Range's int form excludes 2, so a random fallback is only bust or collect, never
                // super collect, and never carries winnings.
                SetResult(UnityEngine.Random.Range(0,2), 0);
            }
            cardBack.transform.localScale = new Vector3(0f, 0f, 1f);
            cardFront.transform.localScale = new Vector3(1f, 1f, 1f);
            if (winnings > 0)
            {
                GameObject field = createWinningsField();
                field.transform.localScale = new Vector3(0.85f, 0.85f, 1);
            }
        }

        // NYNYs version of the evil modal card reveal function, with a number of tweens and particle effects
        // performs the tweens as defined by the keyframes in their receiver, with text and particles showing at specified steps
        // this function is very heavily tied to parameters present in the editor
        protected override IEnumerator RevealCard(bool fromClick = true)
        {
            // make sure the tween has finished so there is a valid result field
            while (tweenRunning)
            {
                yield return null;
            }

            // pull the correct particle in
            GameObject particlePrefab;
            switch (this.result)
            {
                // collect
                case 1:
                    particlePrefab = collectParticle;
                    break;
                // supercollect
                case 2:
                    particlePrefab = superCollectParticle;
                    break;
                // bust
                case 0:
                    particlePrefab = bustedParticle;
                    break;
                // Any result outside 0..2 is treated as fatal rather than shown with no particle.
                default:
                    string errorString = "No Valid Bonus Result Found";
                    System.Diagnostics.Trace.TraceError(errorString);
                    throw new Exception(errorString);
            }
            GameObject fieldInstance = null;
            // A card with winnings shows the amount; a super collect with no winnings shows the
            // SUPER COLLECT label instead; a bust shows no field.
            if (winnings > 0)
            {
                fieldInstance = createWinningsField();
            }
            else if (result == 2)
            {
                fieldInstance = createSuperField();
            }
   
            // Each frame waits its own timeTo before the next, so total reveal time is the sum of
            // timeTo across the list set in the editor.
            for (int i = 0; i < scaleFrames.Count; i++)
            {
                // personalize the animated part
                GameObject side;
                switch (this.scaleFrames[i].side)
                {
                    case CardSide.Front:
                        side = this.cardFront;
                        break;
                    case CardSide.Back:
                        side = this.cardBack;
                        break;
                    default:
                        side = this.cardBack;
                        break;
                }
                // Check for an Effects tag for this index, and then if a tag was specified, check it against the available options
                if (this.scaleFrames[i].Tag.Length > 0)
                {
                    switch (this.scaleFrames[i].Tag)
                    {
                        case "Effects":

                            //if this is a manual click, play effects only if the tween opening everything up is done
                            if (fromClick || ForceShowEffects)
                            {
                                GameObject particleInst = GameObjectUtils.AddAndPosition(particlePrefab, gameObject);
                                // Pushed 1 unit back in z and rotated 270 on x so the particle
                                // faces the camera behind the card face.
                                particleInst.transform.Translate(new Vector3(0.0f, 0.0f, 1.0f));
                                particleInst.transform.localRotation = Quaternion.Euler(new Vector3(270.0f, 0.0f, 0.0f));
                            }
                            break;
                        default:
                            break;
                    }
                }
                
                EaseType testType = this.scaleFrames[i].EasingType;
                side.transform.scaleTo(this.scaleFrames[i].timeTo, this.scaleFrames[i].scale, false).easeType = testType;
                yield return testType;
                yield return new WaitForSeconds(this.scaleFrames[i].timeTo);
            }
            // if there is an involved field, animate the display and wait till its animation is completed
            if (null != fieldInstance)
            {
                // create and animate the calculated field
                yield return StartCoroutine(animateField(fieldInstance));
            }
        }

        /// <summary>
        /// Field is parented to cardFront, so it scales and fades with the front face.
        /// </summary>
        private GameObject createField()
        {
            GameObject field = GameObjectUtils.AddAndPosition(winningsField, cardFront);
            field.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            field.transform.Translate(new Vector3(-8.0f, 90.0f, -2.0f));  // hard coded pixel offsets in Unity-known space
            tk2dTextMesh fieldText = field.GetComponent<tk2dTextMesh>();
            fieldText.scale = new Vector3(0.35f, 0.35f, 1.0f);
            fieldText.useGradient = true;
            fieldText.color = new Color(0.5921569f, 0.39215687f, 0.8784314f, 1);
            fieldText.color2 = new Color(0.4745098f, 0.1764706f, 0.6901961f, 1);

            return field;
        }

        private GameObject createWinningsField()
        {
            GameObject field = createField();
            tk2dTextMesh fieldText = field.GetComponent<tk2dTextMesh>();
            // maxChars caps the text at 8 characters, so the formatted winnings must fit that
            // length.
            fieldText.maxChars = 8;
            tk2dTextMeshUtils.SetText(fieldText, NumberFormatter.FormatNumber(winnings, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
            return field;
        }

        private GameObject createSuperField()
        {
            GameObject field = createField();
            tk2dTextMesh textMesh = field.GetComponent<tk2dTextMesh>();
            textMesh.text = "SUPER \nCOLLECT"; // the space is to avoid an orphan at the end of the line
            textMesh.Commit();
            return field;
        }

        private IEnumerator animateField(GameObject field)
        {
            // Overshoots to 1.5, dips to 0.6, then settles at 0.85 over 0.2 + 0.16 + 0.13 seconds;
            // the last step is not awaited.
            Go.to(field.transform, 0.2f, new GoTweenConfig().vector3Prop("localScale", new Vector3(1.5f, 1.5f, 1.0f))).easeType = GoEaseType.BackOut;
            yield return new WaitForSeconds(0.2f);
            Go.to(field.transform, 0.16f, new GoTweenConfig().vector3Prop("localScale", new Vector3(0.6f, 0.6f, 1.0f))).easeType = GoEaseType.BackIn;
            yield return new WaitForSeconds(0.16f);
            Go.to(field.transform, 0.13f, new GoTweenConfig().vector3Prop("localScale", new Vector3(0.85f, 0.85f, 1.0f))).easeType = GoEaseType.BackOut;
        }
        
        public override void Deactivate()
        {
            base.Deactivate();
        }

        // Rendering method visually 'fades' some element out to transparency:
        public void SetCardFade(float distanceToBlack)
        {
            Color newColor = Color.Lerp(Color.white, Color.black, distanceToBlack);
            cardFront.GetComponent<tk2dSprite>().color = newColor;
        }
    }
}
