/*
 * Drives one card of the hi-lo bonus. A scale-based flip swaps between the card's back and front
 * children, a spin loop shows random faces while the result is pending, and a finalize step lands
 * on the real value and plays a win or lose effect. The cardFlip property is the only animation
 * channel: GoKit tweens drive it, and each time it crosses into the non-negative half it redraws
 * the front through FrontUpdate. Callers run init first, then spinCard, then FinalizeSpin as a
 * coroutine with the result. setCard either shows a value at once or, during a spin, stores it for
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Frontier
{  
    public class CardController : MonoBehaviour
    {
        /// <summary>
        /// Cleared by spinCard and set again by FinalizeSpin after the spin loop is stopped;
        /// setCard checks it to decide whether to draw a value now or keep it.
        /// </summary>
        public bool doneSpinning = true;
        /// <summary>
        /// While true, every turn to the front draws a random face.
        /// </summary>
        private bool animating = false;
        private int cardIndex;
        private Transform cardBack;
        private Transform cardFront;
        private float _cardFlip;
        private GoTween spinTween;
        /// <summary>
        /// -1 means no value is stored; FrontUpdate only draws a stored value of 0 or more, and the
        /// suit table accepts 1 to 13.
        /// </summary>
        private int _cardValue = -1;

        public float cardFlip
        {
            get
            {
                return _cardFlip;
            }
            set
            {
                _cardFlip = value;
                // Maps the flip amount onto a sine with period 4, so the vertical scale is 0 at 0,
                // 1 at 1, 0 again at 2 and -1 at 3; adding 4 makes one full turn ending on the
                // same face, and adding 2 turns the card over.
                float curvedFlip = Mathf.Sin(Mathf.PI / 2f * _cardFlip);
                this.transform.localScale = new Vector3(1, curvedFlip, 1);
                // Crossing into the non-negative half while the back is showing reveals the front
                // and redraws it.
                if (curvedFlip >= 0 && side == CardSide.Back)
                {
                    cardFront.gameObject.SetActive(true);
                    cardBack.gameObject.SetActive(false);

                    FrontUpdate();
                    side = CardSide.Front;
                }
                else if (side != CardSide.Back && curvedFlip < 0)
                {
                    // Every front child is switched off on the way to the back so the next reveal
                    // starts blank, since setFront only ever turns children on.
                    int count = cardFront.childCount;
                    for (int i = 0; i < count; i++)
                    {                        
                        cardFront.GetChild(i).gameObject.SetActive(false);
                    }

                    cardFront.gameObject.SetActive(false);
                    cardBack.gameObject.SetActive(true);
                    side = CardSide.Back;
                }
            }
        }
         
        /// <summary>
        /// Single-letter suit codes; setFront builds child names from them, such as "Bh" or "h11".
        /// </summary>
        public static class suits
        {
            public static string club = "c";
            public static string diamond = "d";
            public static string spade = "s";
            public static string heart = "h";

            public static string RandomSuit()
            {
                // The integer Range excludes its upper bound, so this yields 0 to 3; the default
                // case logs through Trace and falls back to diamond.
                int random = UnityEngine.Random.Range(0, 4);
                switch (random)
                {
                    case 0:
                        return suits.club;
                    case 1:
                        return suits.diamond;
                    case 2:
                        return suits.spade;
                    case 3:
                        return suits.heart;
                    default:
                        Trace.TraceError("outside of scope: " + random);
                        return suits.diamond;
                }
            }
        }

        //the first dimension is index, second is value 
        private string[][] suitsByIndexAndValue ={
                                     new string[]{suits.club,suits.club,suits.heart,suits.spade,suits.club,suits.heart,suits.club,suits.diamond,suits.club,suits.diamond,suits.heart,suits.diamond,suits.diamond},
                                     new string[]{suits.spade,suits.diamond,suits.club,suits.spade,suits.diamond,suits.club,suits.diamond,suits.heart,suits.diamond,suits.club,suits.diamond,suits.spade,suits.heart},
                                     new string[]{suits.diamond,suits.heart,suits.diamond,suits.diamond,suits.heart,suits.spade,suits.diamond,suits.diamond,suits.diamond,suits.spade,suits.heart,suits.diamond,suits.club},
                                     new string[]{suits.diamond,suits.diamond,suits.club,suits.heart,suits.diamond,suits.diamond,suits.spade,suits.heart,suits.heart,suits.spade,suits.diamond,suits.heart,suits.club},
                                     new string[]{suits.spade,suits.heart,suits.diamond,suits.diamond,suits.heart,suits.club,suits.spade,suits.diamond,suits.heart,suits.diamond,suits.spade,suits.diamond,suits.spade},
                                     new string[]{suits.club,suits.diamond,suits.spade,suits.club,suits.diamond,suits.heart,suits.diamond,suits.spade,suits.diamond,suits.heart,suits.club,suits.diamond,suits.diamond},
        };
                
        /// <summary>
        /// The card starts on its back, and the cardFlip setter keeps this flag in step with
        /// whichever child is active.
        /// </summary>
        private CardSide side = CardSide.Back;
        public CardController init(Transform cardParent, int index)
        {           
            this.transform.parent = cardParent;
            this.transform.localPosition = new Vector3(0, 0, -2);
            this.cardBack = this.transform.FindChild("Back");
            this.cardFront = this.transform.FindChild("Front");
            this.cardIndex = index;
            // Setting 0 first flips side to Front, because a sine of 0 counts as front. Setting 3
            // then takes the front-to-back branch, which hides every front child and leaves the
            // back showing at scale -1.
            this.cardFlip = 0;
            this.cardFlip = 3;

            return this;
        }

        public void setCard(int cardValue)
        {
            // During a spin the value is only stored; FinalizeSpin's last half turn draws it
            // through FrontUpdate.
            if (!doneSpinning)
            {
                this._cardValue = cardValue;
                return;
            }
            // A flip of 1 gives full scale and reveals the front if the back was showing.
            cardFlip = 1f;
            // Looks up a fixed suit by card slot and value: six rows for cardIndex 0 to 5, each
            // with thirteen entries, so cardValue 1 to 13 maps to entries 0 to 12. For example,
            // slot 0 with value 3 gives heart.
            setFront(cardValue, suitsByIndexAndValue[cardIndex][cardValue - 1]);
        }

        /// <summary>
        /// Called by the cardFlip setter on each reveal. During a spin it draws a random value
        /// (Range 1 to 14 gives 1 to 13) with a random suit; then, if a value is stored, it draws
        /// that value with its fixed suit.
        /// </summary>
        public void FrontUpdate()
        {
            if (animating)
            {
                var suit = suits.RandomSuit();
                int randomValue = UnityEngine.Random.Range(1, 14);
                setFront(randomValue, suit);
            }
            
            if (_cardValue >= 0)
            {
                var suit = suitsByIndexAndValue[cardIndex][_cardValue - 1];
                setFront(_cardValue, suit);
            }
        }
        /// <summary>
        /// Turns on the suit children and the pip for value i. For example, i 11 with suit "h"
        /// activates "Bh", "Sh", "h11" and pip "12", tinted white. Only values 10 to 12 have a
        /// court child, and club and spade pips are black.
        /// </summary>
        private void setFront(int i, string suit)
        {   
            cardFront.FindChild("B" + suit).gameObject.SetActive(true);
            cardFront.FindChild("S" + suit).gameObject.SetActive(true);
            
            // show the court card if there is one, then show the value and set its suit color
            if (i > 9 && i < 13)
            {
                cardFront.FindChild(suit + i).gameObject.SetActive(true);
            }
            GameObject pip = cardFront.FindChild((i + 1).ToString()).gameObject;
            pip.SetActive(true);
            if (suit == "c" || suit == "s")
            {
                pip.GetComponent<tk2dSprite>().color = Color.black;
            }
            else
            {
                pip.GetComponent<tk2dSprite>().color = Color.white; 
            }
        }

        public void spinCard()
        {
            animating = true;
            doneSpinning = false;
            // Starting the coroutine by name is what lets FinalizeSpin stop it with StopCoroutine
            // using the same name.
            StartCoroutine("CardSpinning");
        }

        public IEnumerator CardSpinning()
        {
            // Each pass tweens cardFlip up by 4 over 0.4 seconds, one full turn ending on the same
            // face, and waits for the tween before checking the flag again.
            while (!doneSpinning)
            {
                // Grows by the current frame's delta once per pass; FinalizeSpin subtracts it from
                // 2 to decide how long the spin keeps going.
                elapsedTime += Time.deltaTime;
                spinTween = Go.to(this, 0.4f, new GoTweenConfig().floatProp("cardFlip", cardFlip + 4));
                yield return StartCoroutine(spinTween.waitForCompletion());
            }
        }

        private float elapsedTime = 0f;
        public IEnumerator FinalizeSpin(int Value, bool Success)
        {
            if (2 - elapsedTime > 0)
            {
                yield return new WaitForSeconds(2-elapsedTime);
            }

            StopCoroutine("CardSpinning");
            doneSpinning = true;

            // Waiting for the last full turn keeps cardFlip on a back-facing value. From init's 3,
            // turns give 7, 11 and so on, and the +2 below gives 9, 13, where the sine is 1 and
            // the card is face up.
            yield return StartCoroutine(spinTween.waitForCompletion());

            // Clearing animating and storing Value before the half turn means the reveal inside
            // the setter draws the real card, not a random one.
            animating = false;
            _cardValue = Value;
            spinTween = Go.to(this, 0.2f, new GoTweenConfig().floatProp("cardFlip", cardFlip + 2));
            yield return StartCoroutine(spinTween.waitForCompletion());

            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_frontier_hilo_cardspin);
            if (Success)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_bonus_right_answer, 0.5f);
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                   ConfigManager.Config.GetBundleForGame("Frontier"), "Prefabs/HiloBonus/CardWinEffectFF",
                   delegate(GameObject prefab) 
                   {
                       // The loaded prefab is copied and attached to the card at its local origin
                       // with unit scale.
                       prefab = Instantiate(prefab);

                       prefab.transform.parent = this.gameObject.transform;
                       prefab.transform.localPosition = Vector3.zero;
                       prefab.transform.localScale = Vector3.one;
                   });
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_bonus_wrong_answer, 0.5f);
            }
            
            // Shrinks the card to 0.6 over 0.1 seconds and waits, then springs it back to 1 over
            // 0.4 seconds with an elastic ease; the bounce is not awaited, so the coroutine ends
            // while it plays.
            yield return StartCoroutine(this.gameObject.transform.scaleTo(0.1f, ((0.6f)), false).waitForCompletion());

            GoTween bounce = this.gameObject.transform.scaleTo(0.4f, (1f), false);
            bounce.easeType = GoEaseType.ElasticOut;
            StartCoroutine(bounce.waitForCompletion());
        }

        /// <summary>
        /// Hides every front child, then shows only the child named by the stored value's suit and
        /// number, such as "h11".
        /// </summary>
        private void setSuit()
        {           
            int count = cardFront.childCount;
            for (int i = 0; i < count; i++)
            {
                cardFront.GetChild(i).gameObject.SetActive(false);
            }
            cardFront.FindChild(suitsByIndexAndValue[cardIndex][_cardValue - 1] + _cardValue).gameObject.SetActive(true);
        }
    }
}
