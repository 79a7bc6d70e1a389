/*
 * Runs a wheel bonus in which a ring of chests shows chip values from RingBonusState. The ring
 * fades in, spins with a tween so that it lands according to the server-chosen SpunIndex, and a
 * pirate fires at the chest at the highlight point. Start records that point as box1's initial
 * position, and Update gives whichever chest is within 100 units of it the glow sprite and a
 * pulsing scale every frame. Spin starts the sequence. After the spin, the other chests shrink
 * their text and fade out, the spin is reported to the server, and a celebration for MoneyLeft
 * plays before the winnings are recorded, the view returns to the slot game and analytics are
 * logged.
 */
namespace EvvaRel.Games.PiratesCove
{
    using EvvaRel.Framework;
    using DorveRo.Analytics;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using EvvaRel.Games.Generic;
    using EvvaRel.Audio;

    public class PiratescoveRingBonusSubView : SubViewController
    {
        /* PUBLIC */
        public GameObject Ring;
        /// <summary>
        /// The fade copy is started 0.1 s after the main pirate animation.
        /// </summary>
        public tk2dAnimatedSprite Pirate;
        public tk2dAnimatedSprite PirateFade;
        public GameObject CannonBall;
        /// <summary>
        /// On the spin tap, Button is deactivated and ButtonBurst is shown in its place.
        /// </summary>
        public GameObject Button;
        public GameObject ButtonBurst;
        /// <summary>
        /// After 4 s the hint is nudged upward if it is still active; Spin deactivates it.
        /// </summary>
        public GameObject HintText;

        /* PRIVATE */
        private RingBonusState state;
        /// <summary>
        /// World position of box1 taken in Start, before any rotation; every chest within 100 units
        /// of it counts as the highlighted one.
        /// </summary>
        private Vector3 highLightPos;
        /// <summary>
        /// spinStartTime times the fade-in in bringInChests, and fadeStartTime times the fade-out
        /// in hideChests.
        /// </summary>
        private float spinStartTime = 0.0f;
        private float fadeStartTime = 0.0f;

        public override List<string> GetBundleDependencies()
        {
            List<string> list = base.GetBundleDependencies();
            list.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame("Piratescove") });
            return list;
        }

        /// <summary>
        /// Writes the chip values into the boxes immediately. This assumes the Ring's children are
        /// named box1 to boxN and that ChipWheelSlices has at least as many entries as the Ring has
        /// children.
        /// </summary>
        public override IEnumerator PrepareView()
        {
            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            this.state = metaData.RingBonusState;
            InitializationHasCompleted();
            showChipValue();
            yield return null;
        }

        public override void OnViewWillAppear()
        {
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
        }

        /// <summary>
        /// Only the header bar, chips, loyalty and level HUD items stay visible; every other type
        /// is hidden.
        /// </summary>
        public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
        {
            bool bShow = false;
            switch (type)
            {
                case MainViewHUDItem.Type.HEADERBAR:
                case MainViewHUDItem.Type.CHIPS:
                case MainViewHUDItem.Type.LOYALTY:
                case MainViewHUDItem.Type.LEVEL:
                    bShow = true;
                    break;
                default:
                    bShow = false;
                    break;
            }
            return bShow;
        }

        /// <summary>
        /// Activates the ring but sets every sprite in it to alpha 0, so the chests stay invisible
        /// until bringInChests fades them in.
        /// </summary>
        void Start()
        {
            Ring.SetActive(true);
            this.applyAlphaRecursively(Ring.transform, 0.0f);
            highLightPos = Ring.transform.FindChild("box1").position;
            StartCoroutine(showHint());
        }

        protected IEnumerator showHint()
        {
            yield return new WaitForSeconds(4.0f);

            if(HintText.activeSelf)
            {
                // The tween moves the hint by an offset of 300 units up with a punch ease.
                var tween = HintText.transform.positionTo(1.0f, Vector3.up * 300.0f, true);
                tween.easeType = GoEaseType.Punch;
            }
        }

		/// <summary>
		/// For each child with a tk2dSprite, it checks the distance to the highlight point every
		/// frame; children without one are skipped. The nearby chest gets the glow sprite and a
		/// scale of 1.1 + 0.04 * sin(2t). For example, at t = π/4 the scale is 1.14, and the pulse
		/// repeats about every 3.14 s. Every other chest is reset to the plain sprite and scale
		/// one.
		/// </summary>
		public override void Update() 
		{
            if (Ring == null)
            {
                return;
            }
            for (int i = 0; i < Ring.transform.childCount; ++i)
            {
                Transform child = Ring.transform.GetChild(i);

                if(child.GetComponent<tk2dSprite>() == null)
                {
                    continue;
                }

                if((child.position - highLightPos).magnitude < 100)
                {
                    child.GetComponent<tk2dSprite>().SetSprite("PC_Bonus2_UI_ChestGLOW");
                    child.localScale = Vector3.one * (1.1f + (float)Math.Sin(Time.time * 2) * 0.04f);  
                }
                else
                {
                    child.GetComponent<tk2dSprite>().SetSprite("PC_Bonus2_UI_Chest");
                    child.localScale = Vector3.one;
                }
            }
		}

        /// <summary>
        /// The first pass finds the largest and second-largest slice values, and the second pass
        /// tints the matching boxes red and green. A value equal to the current maximum can still
        /// become the second maximum. For example, slices 100, 500, 300, 500 end with both maximum
        /// and second maximum at 500, so both 500 boxes are tinted green, the green check
        /// overriding the red one, and no box is red.
        /// </summary>
        protected void showChipValue()
        {
            long maxChip = 0;
            long secondMaxChip = 0;
            for(int i = 0; i < Ring.transform.childCount; ++i)
            {
                long chip = state.ChipWheelSlices[i] * 1;
                if(chip > maxChip)
                {
                    secondMaxChip = maxChip;
                    maxChip = chip;
                }
                else if(chip > secondMaxChip)
                {
                    secondMaxChip = chip;
                }
            }
             
            for(int i = 0; i < Ring.transform.childCount; ++i)
            {
                long chip = state.ChipWheelSlices[i] * 1;
                // Slice i goes to the child named "box" followed by i + 1, so slice 0 maps to
                // box1.
                GameObject box = Ring.transform.FindChild("box" + (i+1)).gameObject;
                diaplayOneChipValue(box, chip);
                if(chip == maxChip)
                {
                    // The tints are set with alpha 0. applyAlphaRecursively later changes only the
                    // alpha and keeps the red, green and blue components, so the tint shows once
                    // the chests fade in.
                    box.GetComponent<tk2dSprite>().color = new Color(1.0f, 0.0f, 0.0f, 0.0f);
                }

                if(chip == secondMaxChip)
                {
                    box.GetComponent<tk2dSprite>().color = new Color(0.0f, 1.0f, 0.0f, 0.0f);
                }
            }
        }

        /// <summary>
        /// Writes the short-formatted value into every direct child of the box that has a
        /// tk2dTextMesh.
        /// </summary>
        protected void diaplayOneChipValue(GameObject obj, long val) 
        {
            for(int i = 0; i < obj.transform.childCount; ++i)
            {
                tk2dTextMesh mesh = obj.transform.GetChild(i).GetComponent<tk2dTextMesh>();
                if(mesh != null)
                {
                    mesh.SetText(NumberFormatter.FormatNumber(val, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
                }
            }
        }

        /// <summary>
        /// Changes only the alpha of every tk2dSprite in the whole subtree and keeps each sprite's
        /// colour.
        /// </summary>
        private void applyAlphaRecursively(Transform trans, float alpha)
        {
            tk2dSprite sprite = trans.GetComponent<tk2dSprite>();
            if(sprite != null)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
            }
            for(int i = 0; i < trans.childCount; ++i)
            {
                applyAlphaRecursively(trans.GetChild(i), alpha);
            }
        }

        /// <summary>
        /// Tweens every tk2dTextMesh in the subtree to the given scale over 0.5 s, using BackInOut
        /// when growing to one and BackOut otherwise.
        /// </summary>
        private void scaleTextRecursively(Transform trans, Vector3 scale)
        {
            tk2dTextMesh text = trans.GetComponent<tk2dTextMesh>();
            if(text != null)
            {
                var tween = text.gameObject.transform.scaleTo(0.5f, scale);
                if(scale == Vector3.one)
                    tween.easeType = GoEaseType.BackInOut;
                else
                    tween.easeType = GoEaseType.BackOut;
            }
            for(int i = 0; i < trans.childCount; ++i)
            {
                scaleTextRecursively(trans.GetChild(i), scale);
            }
        }

        /// <summary>
        /// After 1 s it raises the alpha every 0.05 s to twice the elapsed time; for example, 0.25
        /// s elapsed gives 0.5. Because the last step can stop below 1, the alpha is then forced to
        /// exactly 1 before the texts grow in, followed by a 1.2 s pause.
        /// </summary>
        protected IEnumerator bringInChests()
        {
            yield return new WaitForSeconds(1.0f);
            spinStartTime = Time.time;
            while (Time.time - spinStartTime < 0.5f)
            {
                yield return new WaitForSeconds(0.05f);
                this.applyAlphaRecursively(Ring.transform, (Time.time - spinStartTime) * 2.0f);
            }
            this.applyAlphaRecursively(Ring.transform, 1.0f);
            scaleTextRecursively(Ring.transform, Vector3.one);
            yield return new WaitForSeconds(1.2f);
        }

        /// <summary>
        /// Handles every child farther than 100 units from the highlight point; this check has no
        /// sprite filter. It shrinks their texts, waits 0.5 s, fades them out over 0.5 s and then
        /// forces their alpha to 0, so the highlighted chest is the only one left visible.
        /// </summary>
        protected IEnumerator hideChests()
        {
            for(int i = 0; i < Ring.transform.childCount; ++i)
            {
                Transform child = Ring.transform.GetChild(i);
                if ((child.position - highLightPos).magnitude > 100)
                {
                    scaleTextRecursively(child.transform, Vector3.zero);
                }
                
            }
            yield return new WaitForSeconds(0.5f);

            fadeStartTime = Time.time;
            while (Time.time - fadeStartTime <= 0.5f)
            {
                for (int i = 0; i < Ring.transform.childCount; ++i)
                {
                    Transform child = Ring.transform.GetChild(i);
                    if ((child.position - highLightPos).magnitude > 100)
                    {
                        applyAlphaRecursively(child.transform, 1.0f - (Time.time - fadeStartTime) * 2.0f);
                    }
                }
                yield return new WaitForSeconds(0.05f);
            }
            for (int i = 0; i < Ring.transform.childCount; ++i)
            {
                Transform child = Ring.transform.GetChild(i);

                if ((child.position - highLightPos).magnitude > 100)
                {
                    applyAlphaRecursively(child.transform, 0.0f);
                }
                
            }
        }
     
        /// <summary>
        /// Hides the hint, plays the wheel sound and starts the spin, then swaps the button for its
        /// burst effect.
        /// </summary>
        public void Spin()
        {
            HintText.SetActive(false);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Piratescove"), SoundList.pirate_wheel_sequence_v2, 1.0f);
            StartCoroutine(playSpinAnimation());
            Button.SetActive(false);
            ButtonBurst.SetActive(true);
        }

        /// <summary>
        /// After the fade-in, the ring is nudged by -3° over 0.3 s. It then turns by endAngle +
        /// 728° over 6 s with CircOut, and finally springs back by -8° over 1.8 s. The steps are
        /// applied as offsets, so the net turn is endAngle + 717°, which is endAngle - 3° modulo
        /// 360. Because 360 / 20 is integer 18, SpunIndex 5 gives (20 - 5) * 18 = 270°. fire runs
        /// alongside the main turn.
        /// </summary>
        protected IEnumerator playSpinAnimation()
        {
            yield return StartCoroutine(bringInChests());
            int spin = 20;
            float endAngle = (int) (spin - state.SpunIndex) * (360 / spin);
            Ring.transform.localEularAnglesTo(0.3f, new Vector3(0, -3, 0), true);
            yield return new WaitForSeconds(0.3f);
            
            var tween = Ring.transform.localEularAnglesTo(6.0f, new Vector3(0, endAngle + 720 + 8, 0), true);
            tween.easeType = GoEaseType.CircOut;
            StartCoroutine(fire());
            yield return new WaitForSeconds(6.0f);
            var back = Ring.transform.localEularAnglesTo(1.8f, new Vector3(0, -8, 0), true);
            back.easeType = GoEaseType.ElasticOut;
        }

        /// <summary>
        /// Times are counted from the start of the main turn: the pirate fires at 4 s and its fade
        /// copy at 4.1 s, and the cannonball appears at 6.1 s. hideChests and the server report
        /// start at 6.6 s, and transitionOut starts at 7.8 s.
        /// </summary>
        protected IEnumerator fire()
        {
            yield return new WaitForSeconds(4.0f);

            Pirate.Play();
            yield return new WaitForSeconds(0.1f);
            PirateFade.Play();
            yield return new WaitForSeconds(2.0f);

            CannonBall.SetActive(true);
            yield return new WaitForSeconds(0.5f);

            StartCoroutine(hideChests());

            // The first callback passes the result's common values to TriggerAllEvents, and the
            // second callback is empty. The transition does not wait for the reply.
            DotNetMobileServer.GetInstance().Pirates_RingBonus_Spin(
                false,
                false,
                true,
                state.MoneyLeft,
                ((DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO spinResult) =>
                        TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common)
                    ),
                (() => { })
            );
            yield return new WaitForSeconds(1.2f);

            StartCoroutine(transitionOut());
        }

        public string GameName()
        {
            return "Piratescove";
        }

        /// <summary>
        /// Shows the celebration for MoneyLeft with a -170 offset and no title, then waits 8 s and
        /// clears the effects. It then records the winnings, transitions back to the slot game and
        /// logs the same events as the pick bonus, but under the ring-bonus name.
        /// </summary>
        protected IEnumerator transitionOut()
        {
            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp((int)state.MoneyLeft, -170, string.Empty, true, long.MinValue));
            yield return new WaitForSeconds(8.0f);
            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());
            GameManager.GetInstance().SetLastBonusGameWinnings((int)state.MoneyLeft);
            EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);
            UniversalAnalyticsManager instance = UniversalAnalyticsManager.Instance;
            CommonTrackingEvent commonTrackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.GAME_COMPLETED);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("st2", this.GameName());
            dictionary.Add("st3", ConfigManager.Config.GetGameName(this.GameName(), CommonConfig.CommonGameTypes.RingBonus));
            dictionary.Add("v", this.state.MoneyLeft.ToString());
            instance.LogEventWithParameters(commonTrackingEvent, dictionary, null);

            DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(
                DorveRo.Segmentation.LeanplumEventId.PLAY_GAME,
                new Dictionary<string, object>()
                {
                    {"game", this.GameName()},
                    {"bonusGame", ConfigManager.Config.GetGameName(this.GameName(), CommonConfig.CommonGameTypes.RingBonus)},
                    {"chips", this.state.MoneyLeft}
                }
            );
        }

    }
}
