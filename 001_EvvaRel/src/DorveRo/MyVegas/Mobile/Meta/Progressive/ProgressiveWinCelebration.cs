/*
 * Runs the on-screen celebration for a won progressive jackpot. A banner slides down from
 * offscreen, an alpha mask fades in, and particle effects and a sound play. On collect, the shown
 * prize counts down before the banner slides away and the HUD is handed back. initilize must run
 * first: it records the banner's resting position, hides the banner 2000 units above it, hooks the
 * collect button and starts coInitilize, which retints the banner and swaps letter textures from
 * the current progressive level. showWinCelebration and hideWinCelebration each stop the other's
 * coroutine by name before starting their own, and the Activated and collectPressed flags make one
 * win be processed once whether the player presses collect or the banner is hidden first.
 */
using System.Collections;
using System.Collections.Generic;
using DorveRo.Analytics;
using UnityEngine;
using static GameEngine2.GameEvents;
using GameEngine2;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace DorveRo.MyVegas.Mobile.Meta.Progressive
{
    public class ProgressiveWinCelebration : MonoBehaviour
    {
        public GameObject effect;
        public GameObject BaseObject;
        public tk2dTextMesh numberText;
        public tk2dSprite alphaMask;
        public GameObject JackpotAnimator;
        public ScalingButton CollectButton;

        /// <summary>
        /// Instance of the effect prefab parented under this object; its emissions are switched on
        /// when the banner shows and off when it hides.
        /// </summary>
        protected GameObject effectInst;

        /// <summary>
        /// Holds the mask's authored alpha, captured in initilize, which coFadeAlphaMaskIn fades
        /// back up to.
        /// </summary>
        protected float startingAlpha = 1.0f;
        protected Vector3 BaseObjectPos;
        protected Vector3 BaseObjectPosHide; // Offscreen
        public List<GameObject> DecorationElements;
        public List<int> DecorationElementsPerLevel;
        public GameObject JackpotLetters;
        public GameObject BaseSprite;
        protected tk2dSprite spriteL;
        protected tk2dSprite spriteR;

        public bool shouldUnlockHud = true;
        public bool shouldChangeTextures = true;

        /// <summary>
        /// True from the start of a show until the hide hands play back; coHideWinCelebration does
        /// nothing while it is false.
        /// </summary>
        private bool Activated;
        /// <summary>
        /// The prize that the collect countdown starts from; it is set only when numberText is
        /// assigned.
        /// </summary>
        private long Amount;
        private bool collectPressed = false;

        public virtual void initilize()
        {
            if(effect != null)
            {
                effectInst = Instantiate(effect);
            
                effectInst.transform.parent                 = transform;
                effectInst.transform.localPosition          = new Vector3(0,-850,-600);
                effectInst.SetActive(false);

                EffectsUtils.DisableEmissionOnAllChildEffects(effectInst);
            }
            
            if (BaseObject != null)
            {
                BaseObjectPos = BaseObject.transform.localPosition;
                // The hidden spot is 2000 units above the resting position, and the show tween
                // moves the banner back down to BaseObjectPos.
                BaseObjectPosHide = new Vector3(BaseObjectPos.x, BaseObjectPos.y + 2000f, BaseObjectPos.z);
                BaseObject.transform.localPosition = BaseObjectPosHide;
            }

            // A mask found under the effect instance replaces any mask assigned in the inspector.
            Transform alphaMaskTransform = effectInst.transform.FindChild("NP-alphaMask");
            if (alphaMaskTransform != null)
            {
                alphaMask = alphaMaskTransform.gameObject.GetComponent<tk2dSprite>();
            }

            if (alphaMask)
            {
                startingAlpha = alphaMask.color.a;
                // The mask starts fully transparent and only becomes visible through
                // coFadeAlphaMaskIn.
                alphaMask.color = new Color(1, 1, 1, 0);
            }

            if (JackpotAnimator != null)
            {
                JackpotAnimator.SetActive(false);
            }

            if(CollectButton != null)
            {
                CollectButton.ButtonPressedEvent += OnCollectButtonPressed;
            }

            // Started by name, so it can be stopped by name like the other coroutines here.
            StartCoroutine("coInitilize");
        }

        public IEnumerator coInitilize()
        {
            float progressiveSymbolTimer = 0.0f;
            // Polls once per frame for up to 10 seconds of unscaled time, so a paused time scale
            // still runs the timer down; on timeout the coroutine ends and the banner keeps its
            // default look.
            while(MetaControllers.GetInstance().ProgressiveController.progressiveLevelData == null)
            {
                progressiveSymbolTimer += Time.unscaledDeltaTime;
                if (progressiveSymbolTimer> 10.0f)
                {
                    yield break;
                }
                yield return null;
            }

            // Nothing below runs when this level data is null or shouldChangeTextures is false.
            ProgressiveLevelData level = MetaControllers.GetInstance().ProgressiveController.currentProgressiveLevelData;
            if(shouldChangeTextures && level != null && shouldChangeTextures)
            {
                // Yielding on the load means the shader is swapped before the banner colour is set
                // on the same material.
                yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/OverlayShader", (shader) =>
                {
                    BaseSprite.transform.GetComponent<Renderer>().material.shader = shader;
                });
            
            
                BaseSprite.transform.GetComponent<Renderer>().material.SetColor("_Color", level.BannerColor);
                
                Transform LeftObj = BaseSprite.transform.FindChild("LeftEdge");
                Transform RightObj = BaseSprite.transform.FindChild("RightEdge");


           
                if (LeftObj != null && RightObj != null && level.EdgeTexture != null)
                {

                    // Two separate sprites are made from the same edge texture, one per edge, and
                    // each is placed 10 units forward on z inside its edge object.
                    spriteL = DynamicSpriteManager.GetInstance().CreateSpriteFromTexture(level.EdgeTexture);
                    spriteR = DynamicSpriteManager.GetInstance().CreateSpriteFromTexture(level.EdgeTexture);

                    spriteL.gameObject.name = "L";
                    spriteR.gameObject.name = "R";
                    
                    spriteL.transform.parent = LeftObj;
                    spriteR.transform.parent = RightObj;
                    
                    spriteL.transform.localPosition = Vector3.zero + new Vector3(0,0,-10);
                    spriteR.transform.localPosition = Vector3.zero + new Vector3(0,0,-10);
                    
                    spriteL.transform.localScale = new Vector3(1,1,1);
                    spriteR.transform.localScale = new Vector3(1,1,1);
                    
                    spriteR.gameObject.layer = LeftObj.gameObject.layer;
                    spriteL.gameObject.layer = RightObj.gameObject.layer;
                }

                if (JackpotLetters != null && JackpotLetters.transform != null)
                {
                    // The letters' grandparent is switched on only while the textures are swapped
                    // and is left inactive afterwards.
                    JackpotLetters.transform.parent.parent.gameObject.SetActive(true);

                    if (level.JTex != null)
                    {
                        // Each letter is found by its child name, and its texture is replaced only
                        // when the level supplies one, so missing letters keep their default
                        // texture.
                        JackpotLetters.transform.FindChild("J").GetComponent<Renderer>().material.mainTexture = level.JTex;
                    }

                    if (level.ATex != null)
                    {
                        JackpotLetters.transform.FindChild("A").GetComponent<Renderer>().material.mainTexture = level.ATex;
                    }
                    
                    if (level.CTex != null)
                    {
                        JackpotLetters.transform.FindChild("C").GetComponent<Renderer>().material.mainTexture = level.CTex;
                    }
                    
                    if (level.KTex != null)
                    {
                        JackpotLetters.transform.FindChild("K").GetComponent<Renderer>().material.mainTexture = level.KTex;
                    }
                    
                    if (level.PTex != null)
                    {
                        JackpotLetters.transform.FindChild("P").GetComponent<Renderer>().material.mainTexture = level.PTex;
                    }
                    
                    if (level.OTex != null)
                    {
                        JackpotLetters.transform.FindChild("O").GetComponent<Renderer>().material.mainTexture = level.OTex;
                    }
                    
                    if (level.TTex != null)
                    {
                        JackpotLetters.transform.FindChild("T").GetComponent<Renderer>().material.mainTexture = level.TTex;
                    }

                    JackpotLetters.transform.parent.parent.gameObject.SetActive(false);
                }
               
            }
        }

        /// <summary>
        /// The collect event is dispatched on every press, even when processWin ignores a repeat
        /// press.
        /// </summary>
        public void OnCollectButtonPressed(BaseButton btn)
        {
            processWin();
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.PROGRESSIVE_COLLECT_PRESSED, null);
        }
        
        /// <summary>
        /// Starts the prize countdown and disables and greys out the collect button until the hide
        /// re-enables it.
        /// </summary>
        public void processWin()
        {
            // collectPressed is cleared only once coHideWinCelebration lets play go on, so one
            // celebration counts down at most once.
            if(!collectPressed)
            {
                EventManager.OnUpdateChipDisplay(true, true);
                StartCoroutine("coOnCollectButtonPressed");
			    collectPressed = true;
                CollectButton.SetButtonEnabled(false);
                CollectButton.ColorButtonDeactivated(true);
            }
        }

        /// <summary>
        /// Counts the shown prize down over 1.5 seconds of scaled time, then signals that the tick
        /// is complete, waits 0.5 seconds and hides the banner.
        /// </summary>
        public IEnumerator coOnCollectButtonPressed()
        {
            float time = 1.5f;
            float t = 0.0f;
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.PROGRESSIVE_COLLECT_ITEMS_FAST_TICK, null);
            while(true)
            {
                t += Time.deltaTime;
                if(t > time)
                {
                    t = time;
                }

                // The fraction t / time runs from 0 to 1 between Amount and zero; for a prize of
                // 10,000, halfway through at t = 0.75 it shows 5,000. Clamping t keeps the last
                // frame exactly at zero.
                tk2dTextMeshUtils.SetText(numberText, NumberFormatter.FormatNumber((long)NumberUtil.LerpValue((decimal)(t / time), Amount, new decimal(0)), NumberFormatter.FORMATTING.COMMAS_ONLY, 2));
                if(t >= time)
                {
                    break;
                }
                yield return null;
            }
            
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.PROGRESSIVE_COLLECT_ITEMS_TICK_COMPLETE, null);
            yield return new WaitForSeconds(0.5f);

            hideWinCelebration();
        }

        /// <summary>
        /// A level of -1 skips the decorations. Otherwise DecorationElementsPerLevel is read as a
        /// list parallel to DecorationElements: with entries 1, 2, 2 and level 2, elements 1 and 2
        /// are activated. Matches past the end of DecorationElements are skipped.
        /// </summary>
        public void showWinCelebration(long amount, int level=-1)
        {
            if (numberText != null)
            {
                Amount = amount;
                tk2dTextMeshUtils.SetText(numberText, NumberFormatter.FormatNumber(amount, NumberFormatter.FORMATTING.COMMAS_ONLY, 2));
            }

            if (level != -1)
            {
                int tmpSearch = 0;
                foreach (int tmpInt in DecorationElementsPerLevel)
                {
                    //Set level decoration elements to active.
                    if (tmpInt == level)
                    {
                        if (DecorationElements.Count > tmpSearch)
                        {
                            (DecorationElements[tmpSearch]).SetActive(true);
                        }
                    }
                    tmpSearch += 1;
                }
            }

            // Stopping a pending hide lets a new win's show cut it short.
            StopCoroutine("coHideWinCelebration");
            StartCoroutine("coShowWinCelebration");
        }

        public void hideWinCelebration()
        {
            StopCoroutine("coShowWinCelebration");
            StartCoroutine("coHideWinCelebration");
        }

        /// <summary>
        /// Activated is set before the 1.35-second wait so that a hide arriving during the wait
        /// still processes the win.
        /// </summary>
        protected IEnumerator coShowWinCelebration()
        {
            Activated = true; // just to ensure that when activated set to true
            yield return new WaitForSeconds(1.35f);

			if(alphaMask != null)
            {
                StopCoroutine("coFadeAlphaMaskOut");
	            // The effects start only after the mask has finished fading in.
	            yield return StartCoroutine("coFadeAlphaMaskIn");
            }

            EffectsUtils.EnableEmissionOnAllChildEffects(effectInst);

            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_jackpot_celebration, 0.5f);

            if(JackpotAnimator != null)
            {
                JackpotAnimator.SetActive(true);
            }
            
            // Tweens the banner back to its resting position over 0.6 seconds.
            GoTween tween2 = BaseObject.transform.localPositionTo(0.6f, BaseObjectPos);
            tween2.easeType = GoEaseType.BackInOut;

            yield return null;
        }

        /// <summary>
        /// Hiding also calls processWin, so an uncollected prize is still counted down. Because
        /// processWin starts coOnCollectButtonPressed, which calls hideWinCelebration again when
        /// done, that second hide finds Activated already false once the first let play go on.
        /// </summary>
        protected IEnumerator coHideWinCelebration()
        {
			if(Activated)
			{
                // Processes an uncollected prize; if collect was already pressed, the call does
                // nothing.
                processWin();
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.PROGRESSIVE_CELEBRATION_HIDE_STARTED, null);

                // Slides the banner back to its offscreen spot.
                GoTween tween2 = BaseObject.transform.localPositionTo(0.6f, BaseObjectPosHide);
                tween2.easeType = GoEaseType.BackInOut;
 
                EffectsUtils.DisableEmissionOnAllChildEffects(effectInst);

                if (alphaMask != null)
                {
                    StopCoroutine("coFadeAlphaMaskIn");
                    yield return StartCoroutine("coFadeAlphaMaskOut");
                }

                // The controller is told the celebration is complete 1.2 seconds after the hide
                // starts, and shouldUnlockHud false skips that call.
                yield return new WaitForSeconds(1.2f);
                if (shouldUnlockHud)
                {
                    MetaControllers.GetInstance().ProgressiveController.handleWinCelebrationComplete();
                }
				Activated = false;

				// to reset the button once play goes on, before the wait a next win's show cuts short
				collectPressed = false;
				CollectButton.SetButtonEnabled(true);
				CollectButton.ColorButtonDeactivated(false);

                // Remaining teardown runs 2.4 seconds later, after the button has already been
                // re-enabled.
                yield return new WaitForSeconds(2.4f);

                if (JackpotAnimator != null)
                {
                    JackpotAnimator.SetActive(false);
                }

                effectInst.SetActive(false);

                yield return null;
                // The HUD item is shown again only when this object carries one.
                if(this.gameObject.GetComponent<HUDItem>())
                {
                    this.gameObject.GetComponent<HUDItem>().Show();
                }
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.PROGRESSIVE_CELEBRATION_HIDE_COMPLETE, null);
			}
        }

        /// <summary>
        /// Fades from the mask's current alpha rather than from zero, so a fade-out that was cut
        /// short continues smoothly. From 0.2 toward a starting alpha of 1, it reaches 0.6 halfway
        /// through the 0.5 seconds.
        /// </summary>
        protected IEnumerator coFadeAlphaMaskIn()
        {
			if(alphaMask != null)
            {
	            float time = 0.5f;
	            float currentTime = 0.0f;

				float currentAlpha = alphaMask.color.a;

	            while(true)
	            {
		            currentTime += Time.deltaTime;
		            if(currentTime > time)
		            {
			            currentTime = time;                  
		            }
					alphaMask.color = new Color(1, 1, 1, (float)NumberUtil.LerpValue((decimal)(currentTime / time), (decimal)currentAlpha, (decimal)startingAlpha));

		            if(currentTime >= time)
		            {
			            break;
		            }
		            yield return null;
	            }
            }
        }

        /// <summary>
        /// Mirrors the fade-in but targets zero, also starting from the current alpha.
        /// </summary>
        protected IEnumerator coFadeAlphaMaskOut()
        {
			if(alphaMask != null)
            {
				float time = 0.5f;
	            float currentTime = 0.0f;

				float currentAlpha = alphaMask.color.a;

	            while(true)
	            {
		            currentTime += Time.deltaTime;
		            if(currentTime > time)
		            {
			            currentTime = time;                  
		            }

					alphaMask.color = new Color(1, 1, 1, (float)NumberUtil.LerpValue((decimal)(currentTime / time), (decimal)currentAlpha, new decimal(0)));

		            if(currentTime >= time)
		            {
			            break;
		            }
		            yield return null;
	            }
            }
        }
    }
}
