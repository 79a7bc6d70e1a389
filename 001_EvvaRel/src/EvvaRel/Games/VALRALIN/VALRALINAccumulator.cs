/*
 * Drives an accumulation display: a round meter and a progress bar that slides out, fills to a
 * fraction of 15 collected symbols and slides back, tinted per level. Setup must come first; it
 * stores the metadata and loads the meter effect, and only that load's callback runs Initialize.
 * Initialize finds the child objects, reads the starting count, parks the bar closed and
 * transparent, and applies the level look. Accumulation animations are serialized through
 * accumulateAnimRunning: Accumulate and coResetAccumulation wait until it clears, and
 * accumulateAnimations holds it through its show, fill and hide sequence.
 */
using UnityEngine;
using System.Collections;
using System;



namespace EvvaRel.Games.VALRALIN
{
    public class VALRALINAccumulator : BaseAccumulator
    {
        #region Constants

        /// <summary>
        /// Size in pixels of the progress fill at a fill of 1; the width scales linearly with the
        /// fill.
        /// </summary>
        private const float barFullHeight               = 27;
        private const float barFullWidth                = 440;
        /// <summary>
        /// Speed used by barFillTo in fill units per second, so a change of 0.5 takes one second.
        /// </summary>
        private const float coinFillRate                = 0.5f;

        #endregion // Constants


        #region Private

        private MetaData            TheMetaData;

        private GameObject          progressFrame;
        private GameObject          progressFrameCountbar;
        private GameObject          progressFill;
        private GameObject          progressCoin;

        private GameObject          Level1;
        private GameObject          Level2;
        private GameObject          Level3;

        private GameObject          frameBackground;

        private ParticleSystem      staticEffect;
        private ParticleSystem      barglowEffect;
        private ParticleSystem      coinGlowEffect;
        private ParticleSystem      coinPulseEffect;

        private Vector3             openProgressPos;
        private Vector3             closedProgressPos;

        /// <summary>
        /// Zero-based level index; set from the metadata's CurrentSong in Setup and from UpdateTo.
        /// </summary>
        private int                 CurrentLevel;
        /// <summary>
        /// Last settled bar fill; both tweens lerp from it and only update it when they finish.
        /// </summary>
        private float               currentBarFill;

        #endregion // Private
        

        
        public override void Initialize(GameObject accumIconPrefab = null, GameObject meterEffectPrefab = null)
        {
            base.Initialize(accumIconPrefab, meterEffectPrefab);

            AccumulationTotal = 15;

            progressFrame           = bar.transform.Find("Accum_frame_progressframe").gameObject;
            progressFrameCountbar   = bar.transform.Find("Accum_frame_countbar").gameObject;
            frameBackground         = bar.transform.Find("Accum_frame_fill").gameObject;
            progressFill            = progressFrame.transform.Find("Accum_frame_progressbar").gameObject;
            progressCoin            = progressFrame.transform.Find("Accum_frame_progresscoin").gameObject;
            staticEffect            = progressCoin.transform.Find("Static").gameObject.GetComponent<ParticleSystem>();
            barglowEffect           = progressCoin.transform.Find("BarGlow").gameObject.GetComponent<ParticleSystem>();
            coinGlowEffect          = progressCoin.transform.Find("Glow").gameObject.GetComponent<ParticleSystem>();
            coinPulseEffect         = progressCoin.transform.Find("Pulse").gameObject.GetComponent<ParticleSystem>();
            
            Level1                  = gameObject.transform.Find("AccumRoundel/Level1").gameObject;
            Level2                  = gameObject.transform.Find("AccumRoundel/Level2").gameObject;
            Level3                  = gameObject.transform.Find("AccumRoundel/Level3").gameObject;

            openProgressPos         = progressFrame.transform.localPosition;
            // The closed position is 370 units left of the authored open position; showBar and
            // hideBar tween between the two.
            closedProgressPos       = new Vector3(openProgressPos.x - 370, openProgressPos.y, openProgressPos.z);
            progressFrame.transform.localPosition = closedProgressPos;

            // Reads TheMetaData, so this only works after Setup has stored it.
            float barFill = this.GetAccumulation(TheMetaData.BonusSymbolCount);
            setBarFill(barFill);
            currentBarFill = barFill;

            toggleBarEffects(false);
            
            gameObject.SetActive(true);
            StartCoroutine(SwitchActiveLevel(CurrentLevel));

            // Starts fully transparent; tweenProgressAlpha fades it in when the bar opens.
            setProgressAlpha(0);

            SetOffset(new Vector3(-11.8f, 300, -8));
        }

        public override void SetIconScale(Vector3 newScale)
        {
            if(accumIconInstance == null)
                return;
        }

        /// <summary>
        /// Colors and the coin sprite change at once; the half-second wait only delays a caller
        /// that yields on this coroutine. Values outside 0 to 2 change nothing.
        /// </summary>
        public IEnumerator SwitchActiveLevel(int level)
        {
            switch(level)
            {
                case 0:
                    Level1.SetActive(true);
                    Level2.SetActive(false);
                    Level3.SetActive(false);

                    frameBackground.GetComponent<tk2dSlicedSprite>().color = new Color(0.81f, 0.72f, 1);
                    frameBackground.GetComponent<tk2dSlicedSprite>().Build();

                    progressFill.GetComponent<tk2dTiledSprite>().color = new Color(0.9f, .05f, 1);
                    progressFill.GetComponent<tk2dTiledSprite>().Build();

                    meterFill.GetComponent<WheelWedge>().color = new Color(0.9f, .05f, 1);
                    meterFill.GetComponent<WheelWedge>().Build();

                    progressFrameCountbar.GetComponent<tk2dSlicedSprite>().color = new Color(.15f, 0.04f, 31.0f);
                    progressFrameCountbar.GetComponent<tk2dSlicedSprite>().Build();

                    progressCoin.GetComponent<tk2dSprite>().SetSprite("level1_icon");

                break;
                
                case 1:
                    Level1.SetActive(false);
                    Level2.SetActive(true);
                    Level3.SetActive(false);

                    frameBackground.GetComponent<tk2dSlicedSprite>().color = new Color(1, .84f, .2f);
                    frameBackground.GetComponent<tk2dSlicedSprite>().Build();

                    meterFill.GetComponent<WheelWedge>().color = new Color(1f, .36f, 0);
                    meterFill.GetComponent<WheelWedge>().Build();

                    progressFill.GetComponent<tk2dTiledSprite>().color = new Color(1f, .36f, 0);
                    progressFill.GetComponent<tk2dTiledSprite>().Build();

                    progressFrameCountbar.GetComponent<tk2dSlicedSprite>().color = new Color(0.34f, .18f, 0);
                    progressFrameCountbar.GetComponent<tk2dSlicedSprite>().Build();

                    progressCoin.GetComponent<tk2dSprite>().SetSprite("level2_icon");
                    
                break;

                case 2:
                    
                    Level1.SetActive(false);
                    Level2.SetActive(false);
                    Level3.SetActive(true);

                
                    frameBackground.GetComponent<tk2dSlicedSprite>().color = new Color(0.41f, 0.74f, .98f);
                    frameBackground.GetComponent<tk2dSlicedSprite>().Build();

                    meterFill.GetComponent<WheelWedge>().color = new Color(.14f, .73f, .2f);
                    meterFill.GetComponent<WheelWedge>().Build();
                    
                    progressFill.GetComponent<tk2dTiledSprite>().color = new Color(.14f, .73f, .2f);
                    progressFill.GetComponent<tk2dTiledSprite>().Build();

                    progressFrameCountbar.GetComponent<tk2dSlicedSprite>().color = new Color(0f, transitionTime, 0.12f);
                    progressFrameCountbar.GetComponent<tk2dSlicedSprite>().Build();                    

                    progressCoin.GetComponent<tk2dSprite>().SetSprite("level3_icon");

                    break;
            }

            yield return new WaitForSeconds(0.5f);
        }
        
        /// <summary>
        /// Labels are one-based while levels are zero-based; any other value shows a fallback
        /// string.
        /// </summary>
        public void SetText(int lv)
        {
            if (lv == 0)
                SetDescriptionText("Level 1");
            else if (lv == 1)
                SetDescriptionText("Level 2");
            else if (lv == 2)
                SetDescriptionText("Level 3");
            else
                SetDescriptionText("MISSINGNO");
        }

        /// <summary>
        /// Initialize is deferred to the asset callback, so the meter, fill and text appear only
        /// once the MeterEffect prefab has loaded. That prefab becomes the effect spawned on each
        /// accumulation.
        /// </summary>
        public void Setup(MetaData theMetaData)
        {
            TheMetaData = theMetaData;
            CurrentLevel = theMetaData.CurrentSong;

            AssetBundleManager.GetAssetFromBundle<GameObject>(
                ConfigManager.Config.GetBundleForGame("Valralin"), 
                "Prefabs/Slots/Accumulator/MeterEffect", 
                fx => {
                    this.Initialize(null,fx);
                    SetAccumulation(GetAccumulation(TheMetaData.BonusSymbolCount));

                    SetText(CurrentLevel);
                }, false, false, false, true);
        }

        /// <summary>
        /// The reset waits for any running accumulation animation before draining to zero, while
        /// the level look and text change right away.
        /// </summary>
        public void UpdateTo(int level)
        {
            CurrentLevel = level;

            StartCoroutine(coResetAccumulation());
            StartCoroutine(SwitchActiveLevel(level));
            SetText(level);
        }

        /// <summary>
        /// Clamps the count to AccumulationTotal, stores it as CurrentAccumulation and returns it
        /// over 15. Example: 6 gives 0.4; 20 clamps to 15 and gives 1.0.
        /// </summary>
        public float GetAccumulation(int accumulation)
        {
            int max = 15;

            CurrentAccumulation = (accumulation > AccumulationTotal ? AccumulationTotal : accumulation);
            return CurrentAccumulation / (float)max;
        }

        public void SetAccumulation(float target)
        {
            setMeterFill(target);
            setBarFill(target);
        }

        protected override IEnumerator coResetAccumulation()
        {
            while(accumulateAnimRunning)
                yield return null;
            
            CurrentAccumulation = 0;
            StartCoroutine(meterFillTo(0f));
            StartCoroutine(barFillTo(0f));
        }

        /// <summary>
        /// Targets above 15 are clamped. Reaching the total animates every remaining symbol through
        /// AccumulateAll; otherwise the count is set directly and one step plays.
        /// </summary>
        public IEnumerator coAccumulateTo(int targetFill, bool openTray = false)
        {
            if(targetFill > 15)
                targetFill = 15;

            if(targetFill == AccumulationTotal)
            {
                yield return StartCoroutine(AccumulateAll());
            }
            else
            {
                CurrentAccumulation = targetFill;
                yield return StartCoroutine(Accumulate());
            }
        }

        private IEnumerator waitThenAction(float waitTime, Action postWaitAction)
        {
            yield return new WaitForSeconds(waitTime);
            postWaitAction();
        }

        /// <summary>
        /// Speed-based tween: each frame the lerp advances by deltaTime × 0.5 / |difference|, so it
        /// lasts 2 × |difference| seconds, and 0.4 to 0 takes 0.8 s. With no difference the step is
        /// infinite and the loop ends after one frame. The final set lands on the exact target even
        /// when the lerp overshoots 1.
        /// </summary>
        private IEnumerator barFillTo(float newFill)
        {
            float fillDiff = Math.Abs(newFill - currentBarFill);
            float currentLerp = 0f;
            float fillGrowth = 0f;
            
            while(currentLerp < 1)
            {
                fillGrowth = Mathf.Lerp(currentBarFill, newFill, currentLerp);
                currentLerp += Time.deltaTime * coinFillRate / fillDiff;
                setBarFill(fillGrowth);
                yield return null;
            }
            
            currentBarFill = newFill;
            setBarFill(currentBarFill);
        }

        /// <summary>
        /// Time-based tween: it lasts duration seconds whatever the distance, lerping from the
        /// settled fill each frame.
        /// </summary>
        private IEnumerator barFillInTime(float newFill, float duration)
        {
            float startTime = Time.time;
        
            while(Time.time < startTime + duration)
            {
                float normalTime = Math.Abs((Time.time - startTime) / duration);
                setBarFill(Mathf.Lerp(currentBarFill, newFill, normalTime));
                yield return null;
            }
            
            currentBarFill = newFill;
            setBarFill(currentBarFill);
        }

        /// <summary>
        /// Maps one fill value onto every bar visual. Example at 0.5: glow length 1.75 (clamped to
        /// 1.5–3.5), static effect mirrored at half scale, fill 220 by 27, coin at local x 0 (−200
        /// when empty, 200 when full).
        /// </summary>
        private void setBarFill(float barFill)
        {
            (barglowEffect.GetComponent<Renderer>() as ParticleSystemRenderer).lengthScale = Mathf.Clamp((barFill * 3.5f), 1.5f, 3.5f);
            staticEffect.transform.localScale = new Vector3(-1 * barFill, 1, 1);
            Vector3 fillToCoin = progressCoin.transform.position - progressFill.transform.position;
            // Centres the static effect halfway between the fill's origin and the coin.
            staticEffect.transform.position = progressFill.transform.position + new Vector3(fillToCoin.x / 2, 0, 0);
            progressFill.GetComponent<tk2dTiledSprite>().dimensions = new Vector2(barFullWidth * barFill, barFullHeight);
            progressFill.GetComponent<tk2dTiledSprite>().Build();
            progressCoin.transform.localPosition = new Vector3((barFill * 400) - 200, progressCoin.transform.localPosition.y, progressCoin.transform.localPosition.z);
        }
        
        /// <summary>
        /// Waits out any running animation so overlapping steps play one after another, not
        /// together.
        /// </summary>
        public override IEnumerator Accumulate()
        {
            while(accumulateAnimRunning)
                yield return null;
            
            yield return StartCoroutine(accumulateAnimations(1));
        }

        /// <summary>
        /// Animates the gap up to full: with 11 counted and a total of 15 it passes 4, and when
        /// already full it does nothing.
        /// </summary>
        public IEnumerator AccumulateAll()
        {
            int iconsAccumulated = AccumulationTotal - CurrentAccumulation;
            CurrentAccumulation = AccumulationTotal;

            if(iconsAccumulated > 0)
            {
                yield return StartCoroutine(accumulateAnimations(iconsAccumulated));
            }
        }

        /// <summary>
        /// Opens the bar, waits for transitionTime plus 0.3 s, spawns the meter effect, and runs
        /// meterFillTo and then a one-second barFillInTime to CurrentAccumulation /
        /// AccumulationTotal. It then yields on waitThenCloseBar(0.2) unless a bar transition is
        /// running. The flag is cleared last, so waiting callers resume only after all of this.
        /// </summary>
        protected override IEnumerator accumulateAnimations(int IconsAccumulated)
        {
            accumulateAnimRunning = true;
            StartCoroutine(showBar());
            
            yield return new WaitForSeconds(transitionTime);
            
            yield return new WaitForSeconds(0.3f);
            
            if(null != meterEffectPrefab)
            {
                GameObject meterEffect = GameObjectUtils.AddAndPosition(meterEffectPrefab, meter);
                meterEffect.transform.Translate(new Vector3(-103,0,-100));
            }
            
            float fill = CurrentAccumulation / (float)AccumulationTotal;
            
            yield return StartCoroutine(meterFillTo(fill));
            yield return StartCoroutine(barFillInTime(fill, 1f));
            
            if(!barInTransition)
            {
                yield return StartCoroutine(waitThenCloseBar(0.2f));
            }
            
            accumulateAnimRunning = false;
        }

        /// <summary>
        /// Sets alpha at once on the frame, fill and coin; the count bar and background are not
        /// touched.
        /// </summary>
        private void setProgressAlpha(float alpha)
        {
            tk2dSpriteUtils.AlphaTo(progressFrame.GetComponent<tk2dBaseSprite>(), alpha);
            tk2dSpriteUtils.AlphaTo(progressFill.GetComponent<tk2dBaseSprite>(), alpha);
            tk2dSpriteUtils.AlphaTo(progressCoin.GetComponent<tk2dBaseSprite>(), alpha);
        }
        
        private void tweenProgressAlpha(float alpha, float time)
        {
            StartCoroutine(progressFrame.GetComponent<tk2dBaseSprite>().AlphaTweenTo(alpha, transitionTime));
            StartCoroutine(progressFill.GetComponent<tk2dBaseSprite>().AlphaTweenTo(alpha, transitionTime));
            StartCoroutine(progressCoin.GetComponent<tk2dBaseSprite>().AlphaTweenTo(alpha, transitionTime));
        }
        
        /// <summary>
        /// Switches emission on or off for all four coin particle systems; particles already
        /// emitted live out their lifetime.
        /// </summary>
        private void toggleBarEffects(bool activate)
        {
            var emmit = staticEffect.emission;
            emmit.enabled = activate;

            emmit = barglowEffect.emission;
            emmit.enabled = activate;

            emmit = coinGlowEffect.emission;
            emmit.enabled = activate;

            emmit = coinPulseEffect.emission;
            emmit.enabled = activate;
        }
        
        /// <summary>
        /// Returns at once if the bar is open or moving, so repeated accumulations don't restart
        /// the slide. Otherwise it slides the bar, fades it in and enables the effects, then yields
        /// on the base showBar.
        /// </summary>
        protected override IEnumerator showBar()
        {
            if(barIsOpen || barInTransition)
            	yield break;
            
            progressFrame.transform.localPositionTo(transitionTime, openProgressPos, false);
            tweenProgressAlpha(1, transitionTime);

            toggleBarEffects(true);
            
            yield return StartCoroutine(base.showBar());
        }
        
        /// <summary>
        /// Mirrors showBar but runs without checking whether the bar is open or moving.
        /// </summary>
        protected override void hideBar()
        {
            progressFrame.transform.localPositionTo(transitionTime, closedProgressPos, false);
            tweenProgressAlpha(0, 0.15f);
            toggleBarEffects(false);
            
            base.hideBar();
        }
    }
}
