/*
 * Stages the bonus-trigger sequence: a bonus object appears, a bowl fills with pearls that stand
 * for the free spins awarded, and a total is shown. Init must run first, because it caches the
 * girl's Animator, the bowl, MaxPearls bowl slots named Pearls_1 upward, and the text mesh.
 * DoCoreography picks a bonus object from the third reel's symbols and reads the free-spin award.
 * It divides the award into pearls and spreads them over three PeformBurst calls. Each burst draws
 * copies from a pool (GetPearls) and flies them along Bezier paths (DoBezier, EaseFunction) into
 * the next free bowl slot. The total text is then shown, and all state is reset for the next run.
 */
using System;
using EvvaRel.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2;
using GameEngine2.ModelStrategies;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
    ///<summary>
    ///Setup the bowl asset for the bonus trigger for Treasure Bowl
    ///</summary>
    public class TreasureBowlBonusTrigger : AViewStrategy
    {            
        /// <summary>
        /// Used as an integer divisor. For example, 23 free spins / 5 gives 4 pearls; the remainder
        /// of 3 gets no pearl, but the total text still shows 23.
        /// </summary>
        public int FSPerPearl = 5;
        /// <summary>
        /// Sets how many bowl slots Init looks up. PeformBurst stops enabling pearls once every
        /// slot is used.
        /// </summary>
        public int MaxPearls = 20;
        
        private Transform BowlAsset;
        public GameObject PearlObj { get; set; }
        public GameObject PearlsFX { get; set; }
        public GameObject BowlObj { get; set; }
        
        public GameObject BonusTop { get; set; }
        public GameObject BonusMid { get; set; }
        public GameObject BonusBot { get; set; }
        
        public GameObject PearlsTotalText { get; set; }
        
        private tk2dTextMesh pearlsTotalText;
        
        private GameObject bonusAnimating;
        
        /// <summary>
        /// A pool that only grows. GetPearls reuses its entries from index 0 and adds clones only
        /// when a burst needs more than it holds.
        /// </summary>
        private List<GameObject> cachedPearls = new List<GameObject>();
        private List<GameObject> PearlsInBowl = new List<GameObject>();
        /// <summary>
        /// Index of the next bowl slot to fill. It advances across all three bursts and is reset to
        /// 0 at the end of DoCoreography.
        /// </summary>
        private int curPearlToEnable = 0;       
        
        /// <summary>
        /// A random value between MinY and MaxY is added to the height of each pearl's Bezier
        /// control point.
        /// </summary>
        private float minY = 100.0f;
        public float MinY { get { return minY; } set { minY = value; } }
        private float maxY = 300.0f;
        public float MaxY { get { return maxY; } set { maxY = value; } }
        
        /// <summary>
        /// DoBezier draws each flight time as this base plus a random amount between 0 and
        /// MaxPearlDurationVariation.
        /// </summary>
        private float pearlToTargetDuration = 3.0f;
        public float PearlToTargetDuration { get { return pearlToTargetDuration; } set { pearlToTargetDuration = value; } }
        private float maxPearlDurationVariation = 1.0f;
        public float MaxPearlDurationVariation { get { return maxPearlDurationVariation; } set { maxPearlDurationVariation = value; } }
        
        private float delayBetweenBursts = 0.5f;
        public float DelayBetweenBurts { get { return delayBetweenBursts; } set { delayBetweenBursts = value; } }
        
        private float girlAnimWaitTime = 0.5f;
        public float AnimationWaitTime { get { return girlAnimWaitTime; } set { girlAnimWaitTime = value; } }
        private float bowlInWaitTime = 0.35f;
        public float BowlInWaitTime { get { return bowlInWaitTime; } set { bowlInWaitTime = value; } }
        private float bowlOutWaitTime = 0.35f;
        public float BowlOutWaitTime { get { return bowlOutWaitTime; } set { bowlOutWaitTime = value; } }
        
        private float waitBeforePearlSpawn = 0.5f;
        public float WaitBeforePearlSpawn { get { return waitBeforePearlSpawn; } set { waitBeforePearlSpawn = value; } }
        
        private float pearlsTextTweenDuration = 2.0f;
        public float PearlsTextTweenDuration { get { return pearlsTextTweenDuration; } set { pearlsTextTweenDuration = value; } }
        private float pearlsTextDistantUp = 200.0f;
        public float PearlsTextDistantUp { get { return pearlsTextDistantUp; } set { pearlsTextDistantUp = value; } }
        private float pearlsTextFadeDuration = 1.0f;
        public float PearlsTextFadeDuration { get { return pearlsTextFadeDuration; } set { pearlsTextFadeDuration = value; } }
        
        private float waitBeforeHidingBowl = 1.0f;
        public float WaitBeforeHidingBowl { get { return waitBeforeHidingBowl; } set { waitBeforeHidingBowl = value; } }
        
        public GameObject GirlAsset { get; set; }   
        
        private string gameBundle = "_games/treasurebowl";
        
        #region Bezier Easing function coefficients
        // FROM tk2dTween...needed to do a bezier to location with a height change and that comes out as an internal class
        public float one = 8.495f;
        public float two = -22.755f;
        public float three = 23.36f;
        public float four = -10.55f;
        public float five = 2.45f;
        #endregion
        
        /// <summary>
        /// Init for the strategy, needs to be called before the strategy is fully setup
        /// </summary>
        public void Init()
        {
            // Every child path looked up here must exist, or Init fails before the strategy is
            // usable.
            girlAnimator = GirlAsset.GetComponentInChildren<Animator>();
            BowlAsset = BowlObj.transform.Find("Bowl");
            for(int i = 1; i <= MaxPearls; i++)
            {
                // With MaxPearls = 20, this collects Pearls_1 through Pearls_20 under
                // Pearls_in_Bowl, in order. That order is the order in which slots fill.
                PearlsInBowl.Add( BowlAsset.Find("Pearls_in_Bowl/Pearls_" + i).gameObject);
            }
            pearlsTotalText = PearlsTotalText.GetComponent<tk2dTextMesh>();        
        }

        #region Core Game Flow
        private Animator girlAnimator;
        
        /// <summary>
        /// Handles all of the coroutins needed to handle the tween pearls to fake bowl
        /// </summary>
        public IEnumerator DoCoreography()
        {          
            GameModel gameModel = GE2GameManager.GetInstance().GameModel;

			SpinModelStrategy spinModel = gameModel.ComponentModel.getModel<SpinModelStrategy>();
            // Looks for symbol index 13 in the third reel (index 2), checking rows 2, 0 and 1 in
            // that order. If no row matches, bonusAnimating keeps whatever it held before.
            if(spinModel.ReelsBySymbolIndex[2][2] == 13)
            {
                bonusAnimating = BonusBot;
            }
            else if(spinModel.ReelsBySymbolIndex[2][0] == 13)
            {
                bonusAnimating = BonusTop;
            }
            else if(spinModel.ReelsBySymbolIndex[2][1] == 13)
            {
                bonusAnimating = BonusMid;
            }
            
            
            SoundManager.GetInstance().PlaySoundEffect(gameBundle,"Audio/Treasurebowl_exanding_bonus");                     
            
            bonusAnimating.SetActive(true);
            
            yield return new WaitForSeconds(girlAnimWaitTime);
            
            BowlObj.SetActive(true);
            BowlObj.GetComponent<Animator>().Play("BowlIn");
   
            yield return new WaitForSeconds(bowlInWaitTime);
            
            
            //Get the total FS that will be awarded
            int fsRemaining = 0;
            // If the model is missing or has no returned value, the total is 0 and every burst
            // throws zero pearls.
            FreeSpinStateModelStrategy freeSpinState = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>();
            
            if( freeSpinState != null )
            {
                if( freeSpinState.returnedFreeSpins.HasValue )
                {
                    fsRemaining = freeSpinState.returnedFreeSpins.Value;
                }
            }
            
            int totalFS = fsRemaining;
            fsRemaining /= FSPerPearl;

            int pearlsToUse = 0;
            // The first two bursts take a random count from 0 to the remaining pearls inclusive;
            // the integer Random.Range excludes its max, hence the +1. The third burst takes the
            // rest, so the bursts always add up to the pearl total. Example with 4 pearls: 1, then
            // 3, then 0.
            for(int i = 0; i < 3; i++)
            {
                if(i != 2)
                {
                    pearlsToUse = UnityEngine.Random.Range(0, fsRemaining + 1);
                }
                else
                {
                    pearlsToUse = fsRemaining;
                }
                
                yield return StartCoroutine(PeformBurst(pearlsToUse));
                fsRemaining -= pearlsToUse;
                yield return null;
            }
            
            // Sets alpha to 0 at once before the text changes, so the new total fades in rather
            // than popping.
            yield return StartCoroutine( tk2dSpriteUtils.ShaderBasedAlphaTweenTo(pearlsTotalText, 0.0f, 0.0f));
            pearlsTotalText.text = totalFS +"\nFREE\nSPINS";
            
            PearlsTotalText.SetActive(true);
            SoundManager.GetInstance().PlaySoundEffect(gameBundle,"Audio/TreasureBowl_total_FSwon_message");            
            PearlsTotalText.transform.localPositionTo(pearlsTextTweenDuration, Vector3.up * pearlsTextDistantUp, true).easeType = GoEaseType.CubicOut;
            StartCoroutine(tk2dSpriteUtils.ShaderBasedAlphaTweenTo(pearlsTotalText, 1.0f, pearlsTextFadeDuration));

            yield return new WaitForSeconds(pearlsTextTweenDuration);            
            yield return new WaitForSeconds(waitBeforeHidingBowl);
            
            StartCoroutine( tk2dSpriteUtils.ShaderBasedAlphaTweenTo(pearlsTotalText, 0.0f, 0.5f));
            SoundManager.GetInstance().PlaySoundEffect(gameBundle,"Audio/TreasureBowl_bowl_disappears");            
            BowlObj.GetComponent<Animator>().Play("BowlOut");
            yield return new WaitForSeconds(bowlOutWaitTime);                       

            // Resets the text, the slot index, the bowl slots and the bowl, so the next run starts
            // with an empty bowl.
            PearlsTotalText.SetActive(false);
            PearlsTotalText.transform.localPosition = Vector3.zero;
            curPearlToEnable = 0;
            PearlsInBowl.ForEach(p => p.SetActive(false));
            BowlObj.SetActive(false); 
            
            yield return null;
        }
        
        /// <summary>
        /// Perform an entire burst of pearls flying to the fake bowl
        /// </summary>
        private IEnumerator PeformBurst(int pearls)
        {
            //Setup the pearls
            List<GameObject> pearlsObjs = GetPearls(pearls);

            SoundManager.GetInstance().PlaySoundEffect(gameBundle,"Audio/Treasurebowl_pearlsFly");                    
            
            //Throw the pearls from the middle of the girl
            girlAnimator.Play("throw");
            
            yield return new WaitForSeconds(waitBeforePearlSpawn);
            
            PearlsFX.SetActive(true);            
            foreach(GameObject p in pearlsObjs)
            {
                // Pearls beyond the slot count are logged and skipped. Pearls already launched
                // keep flying.
                if( curPearlToEnable >= PearlsInBowl.Count )
                {
                    Trace.TraceError("Enabling more pearls than available [" + curPearlToEnable + "] -- [" + PearlsInBowl.Count + "]");
                    break;
                }                
                GameObject target = PearlsInBowl[curPearlToEnable];
                curPearlToEnable += 1;
                
                // Each pearl starts at the local origin of the prototype's parent.
                p.transform.localPosition = Vector3.zero;
                p.SetActive(true);
                

                //Middle shifted towards target
                Vector3 middle = new Vector3((p.transform.position.x + (target.transform.position.x - p.transform.position.x)/2.0f), p.transform.position.y);
                //Go up 'randomly'
                middle += Vector3.up * UnityEngine.Random.Range(minY, maxY);
                
                StartCoroutine(DoBezier(p, pearlToTargetDuration + UnityEngine.Random.Range(0.0f, maxPearlDurationVariation), target, middle, middle ));
            }
                
            // Waits for the longest possible flight plus 0.1 seconds, so every pearl lands before
            // the effect is turned off.
            yield return new WaitForSeconds(pearlToTargetDuration + MaxPearlDurationVariation + .1f);
            
            PearlsFX.SetActive(false);
            
            yield return null;
        }
        
        /// <summary>
        /// Tweens a pearl bezier style
        /// </summary>
        private IEnumerator DoBezier(GameObject objTweening, float duration, GameObject target, Vector3 control1, Vector3 control2)
        {
            objTweening.SetActive(true);
            // The duration parameter is not used here; the flight time is drawn again from
            // PearlToTargetDuration and MaxPearlDurationVariation.
            yield return StartCoroutine(BezierCurve.BezierAnimation(objTweening, pearlToTargetDuration + UnityEngine.Random.Range(0.0f, maxPearlDurationVariation), target.transform.position, control1, control2, EaseFunction));
            objTweening.SetActive(false);
            objTweening.transform.position = Vector3.zero;
            // The integer Random.Range(0, 5) picks a landing sound suffix from 0 to 4. After the
            // sound, the bowl slot becomes visible in place of the flying pearl.
            SoundManager.GetInstance().PlaySoundEffect(gameBundle,"Audio/TreasureBowl_PearlsLand_" + UnityEngine.Random.Range(0, 5));            
            target.SetActive(true);
        }
        
        /// <summary>
        /// Easing function taken from tk2d inner workings
        /// </summary>
        private float EaseFunction(float t, float b, float c, float d)
        {
            float normalizedTime = t / d;
            t = normalizedTime;
            float timeSquared = normalizedTime * t;
            float timeCubed = timeSquared * t;
            // Returns b + c * (one*u^5 + two*u^4 + three*u^3 + four*u^2 + five*u), where u = t /
            // d. The coefficients sum to 1.0, so u = 0 gives b and u = 1 gives b + c.
            return b + c * (this.one * timeCubed * timeSquared + this.two * timeSquared * timeSquared + this.three * timeCubed + this.four * timeSquared + this.five * t);
        }
        
        /// <summary>
        /// Gets the number of pearls specified from the cached list
        /// </summary>
        private List<GameObject> GetPearls(int pearls)
        {
            List<GameObject> retPearls = new List<GameObject>();
            
            int countInCache = cachedPearls.Count;
            
            // Only the shortfall is cloned. For example, with 2 cached pearls and a request for 4,
            // two clones are added and entries 0 to 3 are returned; a request for 0 returns an
            // empty list.
            for(int i = countInCache; i < pearls; i++)
            {
                GameObject newPearl = GameObject.Instantiate(PearlObj);
                newPearl.transform.parent = PearlObj.transform.parent;
                newPearl.transform.localPosition = Vector3.zero;
                cachedPearls.Add(newPearl);
            }
            
            retPearls = cachedPearls.GetRange(0, pearls);
            return retPearls;
        }
        #endregion
    }
}
