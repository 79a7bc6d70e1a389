/*
 * A Unity component built on BaseAccumulator that drives a five-step progress bar next to the base
 * meter. The bar is made of a frame, a tiled fill sprite and a coin that carries four particle
 * effects. Setup stores the metadata and loads a meter effect prefab from an asset bundle. The
 * load callback runs Initialize, which reads TheMetaData, so Setup has to come first. The
 * accumulate coroutines open the bar, fill the meter and then the bar, and close it again, and the
 * accumulateAnimRunning flag keeps them from overlapping.
 */
using System;
using System.Collections;
using UnityEngine;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CPAccumulator : BaseAccumulator
    {
        /// <summary>
        /// The fill sprite's width is barFullWidth times the 0..1 fill, and its height stays fixed
        /// at barFullHeight.
        /// </summary>
        private const float barFullHeight = 27f;
        private const float barFullWidth = 440f;
        private const float coinFillRate = 0.5f;

        private MetaData TheMetaData;
        private GameObject progressFrame;
        private GameObject progressFill;
        private GameObject progressCoin;
        private ParticleSystem staticEffect;
        private ParticleSystem barglowEffect;
        private ParticleSystem coinGlowEffect;
        private ParticleSystem coinPulseEffect;
        private Vector3 openProgressPos;
        private Vector3 closedProgressPos;
        /// <summary>
        /// The last settled fill (0..1), used as the start point of both tween coroutines; it
        /// changes only in Initialize or when a tween finishes.
        /// </summary>
        private float currentBarFill;

        public CPAccumulator() {}

        public override void Initialize(GameObject accumIconPrefab = null, GameObject meterEffectPrefab = null)
        {
            // The object is activated before base setup because the StartCoroutine calls made
            // later fail on an inactive GameObject.
            this.gameObject.SetActive(true);
            base.Initialize(accumIconPrefab, meterEffectPrefab);

            // GetCPAccumulation divides by a literal 5, so this total and that divisor must be
            // changed together.
            AccumulationTotal = 5;
            progressFrame = bar.transform.Find("Accum_frame_progressframe").gameObject;
            progressFill = progressFrame.transform.Find("Accum_frame_progressbar").gameObject;
            progressCoin = progressFrame.transform.Find("Accum_frame_progresscoin").gameObject;
            staticEffect = progressCoin.transform.Find("Static").gameObject.GetComponent<ParticleSystem>();
            barglowEffect = progressCoin.transform.Find("BarGlow").gameObject.GetComponent<ParticleSystem>();
            coinGlowEffect = progressCoin.transform.Find("Glow").gameObject.GetComponent<ParticleSystem>();
            coinPulseEffect = progressCoin.transform.Find("Pulse").gameObject.GetComponent<ParticleSystem>();

            openProgressPos = progressFrame.transform.localPosition;
            // The closed position sits 370 units left of the frame's authored position, and
            // showBar and hideBar slide the frame between the two.
            closedProgressPos = new Vector3(openProgressPos.x - 370f, openProgressPos.y, openProgressPos.z);
            progressFrame.transform.localPosition = closedProgressPos;
            setProgressAlpha(0f);

            // GetCPAccumulation also writes CurrentAccumulation; for example, 3 bonus symbols give
            // 0.6, and 7 are capped at 5 and give 1.0.
            float fill = GetCPAccumulation(TheMetaData.BonusSymbolCount);
            setBarFill(fill);
            currentBarFill = fill;
            toggleBarEffects(false);

            SetOffset(new Vector3(-11.8f, 300f, -8f));
        }

        public override void SetIconScale(Vector3 newScale)
        {
            if (accumIconInstance != null)
            {
                //do nothing
            }
        }

        public void Setup(MetaData theMetaData)
        {
            TheMetaData = theMetaData;
            // The callback runs only once the prefab has loaded, and it then sets the meter and
            // the bar to match the stored bonus count without animation.
            AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "Prefabs/Slots/Accumulators/MeterEffect", delegate(GameObject fx)
            {
                Initialize(null, fx);
                    SetCPAccumulation(GetCPAccumulation(theMetaData.BonusSymbolCount));
            });
        }

        /// <summary>
        /// Both displays are set at once with no tween, and currentBarFill is left unchanged.
        /// </summary>
        public void SetCPAccumulation(float target)
        {
            setMeterFill(target);
            setBarFill(target);
        }

        /// <summary>
        /// Waiting for a running accumulation first keeps its final fill from overwriting the
        /// reset; the two zeroing tweens then run side by side and are not awaited.
        /// </summary>
        protected override IEnumerator coResetAccumulation()
        {
            while (accumulateAnimRunning)
            {
                yield return null;
            }

            CurrentAccumulation = 0;
            StartCoroutine(meterFillTo(0f));
            StartCoroutine(barFillTo(0f));
        }

        /// <summary>
        /// A target equal to the total goes through AccumulateAll, which works out how many icons
        /// are still missing; any other target is written straight to CurrentAccumulation before
        /// the single-step animation runs.
        /// </summary>
        public IEnumerator coAccumulateTo(int targetFill, bool openTray = false)
        {
            if (targetFill == AccumulationTotal)
            {
                yield return StartCoroutine(AccumulateAll());
            }
            else
            {
                CurrentAccumulation = targetFill;
                yield return StartCoroutine(Accumulate());
            }
        }

        /// <summary>
        /// Per frame the lerp advances by deltaTime*0.5/fillDiff, so the tween takes 2*fillDiff
        /// seconds; for example, emptying from 0.6 takes 1.2 s. Each step lerps from the unchanged
        /// currentBarFill.
        /// </summary>
        private IEnumerator barFillTo(float newFill)
        {
            var fillDiff = System.Math.Abs(newFill - currentBarFill);
            float currentLerp = 0f;
            float fillGrowth = 0f;

            while (currentLerp < 1f)
            {
                fillGrowth = Mathf.Lerp(currentBarFill, newFill, currentLerp);
                currentLerp += Time.deltaTime * 0.5f / fillDiff;
                setBarFill(fillGrowth);
                yield return null;
            }

            // The final loop step stops short of 1, so the bar is snapped to the exact target
            // here.
            currentBarFill = newFill;
            setBarFill(currentBarFill);
        }

        /// <summary>
        /// Counts above AccumulationTotal are capped, and the result is also stored in
        /// CurrentAccumulation.
        /// </summary>
        public float GetCPAccumulation(int accumulation)
        {
            int total = 5;
            CurrentAccumulation = accumulation > AccumulationTotal ? AccumulationTotal : accumulation;

            return (float) CurrentAccumulation / total;
        }

        /// <summary>
        /// The tween is time-based, and Mathf.Lerp clamps its t to 1, so a late frame cannot
        /// overshoot the target.
        /// </summary>
        private IEnumerator barFillInTime(float newFill, float duration)
        {
            var startTime = Time.time;
            var endTime = duration + startTime;

            while (Time.time < endTime)
            {
                var normalDT = System.Math.Abs((Time.time - startTime) / duration);
                setBarFill(Mathf.Lerp(currentBarFill, newFill, normalDT));
                yield return null;
            }

            currentBarFill = newFill;
            setBarFill(currentBarFill);
        }

        /// <summary>
        /// The glow length is 3.5*fill clamped to 1.5..3.5, so a fill of 0.2 gives 1.5 and 0.6
        /// gives 2.1. The coin's local x is 400*fill-200, so it moves from -200 when empty to 200
        /// when full. The static effect is mirrored and scaled by the fill and centred between the
        /// fill and the coin.
        /// </summary>
        private void setBarFill(float barFill)
        {
            (barglowEffect.GetComponent<Renderer>() as ParticleSystemRenderer).lengthScale = Mathf.Clamp(barFill * 3.5f, 1.5f, 3.5f);
            staticEffect.transform.localScale = new Vector3(-1f * barFill, 1f, 1f);
            var difference = progressCoin.transform.position - progressFill.transform.position;
            staticEffect.transform.position = progressFill.transform.position + new Vector3(difference.x / 2.0f, 0f, 0f);
            progressFill.GetComponent<tk2dTiledSprite>().dimensions = new Vector2(barFullWidth * barFill, barFullHeight);
            // The tiled sprite's mesh must be rebuilt after its dimensions change for the new
            // width to appear.
            progressFill.GetComponent<tk2dTiledSprite>().Build();
            progressCoin.transform.localPosition = new Vector3((barFill * 400f) - 200f, progressCoin.transform.localPosition.y, progressCoin.transform.localPosition.z);
        }

        /// <summary>
        /// Any running animation is allowed to finish before a new one starts, so calls made in
        /// quick succession play one after another.
        /// </summary>
        public override IEnumerator Accumulate()
        {
            while (accumulateAnimRunning)
            {
                yield return null;
            }

            yield return StartCoroutine(accumulateAnimations(1));
        }

        /// <summary>
        /// For example, at 3 of 5 this animates 2 icons and sets the count to 5; when the bar is
        /// already full it plays nothing.
        /// </summary>
        public IEnumerator AccumulateAll()
        {
            var iconsAccumulated = AccumulationTotal - CurrentAccumulation;
            CurrentAccumulation = AccumulationTotal;

            if (iconsAccumulated > 0)
            {
                yield return StartCoroutine(accumulateAnimations(iconsAccumulated));
            }
        }

        /// <summary>
        /// The bar opens while the coroutine waits out transitionTime plus 0.3 s. The meter then
        /// fills, then the bar fills over 1 s, and the bar closes unless it is still moving.
        /// </summary>
        protected override IEnumerator accumulateAnimations(int IconsAccumulated)
        {
            accumulateAnimRunning = true;
            StartCoroutine(showBar());

            yield return new WaitForSeconds(transitionTime);

            yield return new WaitForSeconds(0.3f);

            // meterEffectPrefab stays null when Initialize is called without one, and the burst is
            // then skipped.
            if (null != meterEffectPrefab)
            {
                var meterEffect = GameObjectUtils.AddAndPosition(meterEffectPrefab, meter);
                meterEffect.transform.Translate(new Vector3(-103f, 0f, -100f));
            }

            var fill = CurrentAccumulation / (float) AccumulationTotal;
            if (fill > 1f)
            {
                fill = 1f;
            }

            yield return StartCoroutine(meterFillTo(fill));
            yield return StartCoroutine(barFillInTime(fill, 1f));

            if (!barInTransition)
            {
                yield return StartCoroutine(waitThenCloseBar(.2f));
            }

            accumulateAnimRunning = false;
        }

        private void setProgressAlpha(float alpha)
        {
            tk2dSpriteUtils.AlphaTo(progressFrame.GetComponent<tk2dBaseSprite>(), alpha);
            tk2dSpriteUtils.AlphaTo(progressFill.GetComponent<tk2dBaseSprite>(), alpha);
            tk2dSpriteUtils.AlphaTo(progressCoin.GetComponent<tk2dBaseSprite>(), alpha);
        }

        private void tweenProgressAlpha(float alpha, float time)
        {
            StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(progressFrame.GetComponent<tk2dBaseSprite>(), alpha, time));
            StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(progressFill.GetComponent<tk2dBaseSprite>(), alpha, time));
            StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(progressCoin.GetComponent<tk2dBaseSprite>(), alpha, time));
        }

        private void toggleBarEffects(bool activate)
        {
            // EmissionModule is a struct that forwards to its particle system, so setting enabled
            // on the local copy takes effect.
            var staticEmission = staticEffect.emission;
            staticEmission.enabled = activate;
            var barglowEmission = barglowEffect.emission;
            barglowEmission.enabled = activate;
            var coinGlowEmission = coinGlowEffect.emission;
            coinGlowEmission.enabled = activate;
            var coinPulseEmission = coinPulseEffect.emission;
            coinPulseEmission.enabled = activate;
        }

        protected override IEnumerator showBar()
        {
            // Returning early here stops a bar that is open, moving or locked from being animated
            // a second time.
            if (barIsOpen || barInTransition || barLocked)
            {
                yield break;
            }

            progressFrame.transform.localPositionTo(transitionTime, openProgressPos);
            tweenProgressAlpha(1f, transitionTime);
            toggleBarEffects(true);

            yield return StartCoroutine(Base_BaseAccumulator_showBar());
        }

        protected override void hideBar()
        {
            toggleBarEffects(false);
            progressFrame.transform.localPositionTo(transitionTime, closedProgressPos);
            // The fade takes 0.15 s, shorter than the slide, so the bar turns invisible before it
            // finishes moving.
            tweenProgressAlpha(0f, 0.15f);
            base.hideBar();
        }
    }
}
