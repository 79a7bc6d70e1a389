/*
 * Drives one pick button in the bonus round. InitializeButton stores the pick result, keeps a copy
 * of the sibling buttons without this one, and hooks CommitToServer to the press event. A press
 * locks every button and claims either chips or free spins from the server, depending on whether
 * the primary result holds chips. The server's reply starts Reveal. Reveal shows this button's
 * reward, then shows the alternates darkened on the other buttons, and then ends the chip bonus or
 * starts free spins. Reset undoes the reveal visuals and the press hook, so InitializeButton must
 * run again before the next round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.SheerluckHound
{
    public class SheerluckHoundButton: ScalingButton
    {
        /// <summary>
        /// Whether Primary.Chips has any entry decides the chip path over the free spin path, both
        /// here and in Reveal.
        /// </summary>
        PickGameData PickData;
        List<GameObject> AllSymbols;
        ISpinController FSC;

        public GameObject ReminderText;
        NinePointAnchor Anchor;

        public void InitializeButton(PickGameData pickData, List<GameObject> allSymbols, ISpinController fsc, GameObject reminderText, NinePointAnchor anchor)
        {
            ReminderText = reminderText;
            PickData = pickData;
            FSC = fsc;
            // The list is copied so that removing this button does not change the caller's list.
            // The order that remains is the order Reveal uses to pair alternates with buttons.
            AllSymbols = new List<GameObject>(allSymbols);
            AllSymbols.Remove(this.gameObject);
            // Reset removes this handler, so each InitializeButton call must be matched by a
            // Reset, or a press runs CommitToServer more than once.
            this.ButtonPressedEvent += CommitToServer;
            Anchor = anchor;
        }

        public void CommitToServer(BaseButton button)
        {
            // Colliders are disabled before the request is sent, so no second pick can be made
            // while the reply is pending.
            this.gameObject.GetComponent<BoxCollider>().enabled = false;
            foreach (var otherButton in AllSymbols)
            {
                otherButton.GetComponent<BoxCollider>().enabled = false;
            }
            (FSC as SheerluckHoundFreeSpinController).PauseFreeSpins = false;
            DotNetMobileServer Server = DotNetMobileServer.GetInstance();
            if (PickData.Primary.Chips.Count > 0)
            {

                // The chip claim sends the first primary chip value. Common events from the reply
                // fire before the reveal starts.
                Server.PickGameClaimToChips("SheerluckHound", PickData.Primary.Chips.First(), (response) =>
                    {
                        TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
                        this.GetComponent<BoxCollider>().enabled = false;
                        StartCoroutine(this.Reveal(true));
                    }, () => {});
            }
            else
            {
                // The free spin count passed to Reveal comes from the server reply's
                // FreeSpinsTrigger, not from PickData.
                Server.PickGameClaimToFreeSpin("SheerluckHound", (response) =>
                    {
                        this.GetComponent<BoxCollider>().enabled = false;
                        foreach (GameObject otherButton in AllSymbols)
                        {
                            otherButton.GetComponent<BoxCollider>().enabled = false;
                        }
                        StartCoroutine(this.Reveal(false, response.FreeSpinsTrigger.NumFreeSpins));
                    }, () => {}, string.Empty);
            }
        }

        /// <summary>
        /// With darken true, used for alternates, it shows a fixed number and the "NotSelected"
        /// state, scales the text to 0.25 and colours it black. With darken false, used for the
        /// picked reward, it shows god rays, a roll-up number and the "Selected" state, scales the
        /// text to 0.8 and moves it to the anchor's centre.
        /// </summary>
        private void ShowReward(int award, string typeOfAward, bool darken = false)
        {
            GameObject textGO = this.transform.Find("Text").gameObject;
            textGO.SetActive(true);
            GetComponent<Animator>().SetBool("Activate", false);
            if (darken)//These rewards are the alternates
            {
                textGO.transform.Find("Number").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(award, NumberFormatter.FORMATTING.SHORT, 2);
                GetComponent<Animator>().CrossFade("NotSelected", 0.05f);
                GoTween textTween = textGO.transform.scaleTo(4, new Vector3(0.25f, 0.25f, 1f));
                textTween.easeType = GoEaseType.BackOut;
                EffectsManager.GetInstance().ForceTweenPlay(textTween);
                textGO.transform.Find("Number").GetComponent<tk2dTextMesh>().color = Color.black;
                textGO.transform.Find("Type").GetComponent<tk2dTextMesh>().color = Color.black;


            }
            else//This is the reward the player gets
            {
                textGO.transform.FindChild("GodRays").gameObject.SetActive(true);
                textGO.transform.Find("Number").GetComponent<RollUpTextField>().SetRollUpTarget(award, false);
                GetComponent<Animator>().CrossFade("Selected", 0.05f);
                GoTween textTween = textGO.transform.scaleTo(4, new Vector3(0.8f, 0.8f, 1f));
                // The local z of -120 is set first. The two-second move then keeps z at -120 while
                // it travels to the world x and y of the anchor's middleCenter.
                this.transform.Find("Text").localPosition = new Vector3(0, 0, -120);

                textGO.transform.positionTo(2, new Vector3(Anchor.middleCenter.transform.position.x, Anchor.middleCenter.transform.position.y, -120));

                textTween.easeType = GoEaseType.BackOut;

                EffectsManager.GetInstance().ForceTweenPlay(textTween);
            }
            textGO.transform.Find("Type").GetComponent<tk2dTextMesh>().text = typeOfAward;
        }

        private IEnumerator Reveal(bool Chips, int freespins = 0)
        {
            // The reminder text is stopped and parked off screen as soon as the reveal begins.
            ReminderText.GetComponent<SheerluckHoundReminderText>().EndAnimation();           

            if (Chips)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_chipsPick_win);
                ShowReward(PickData.Primary.Chips.First(), "CHIPS");
                // Spawns 5 chip doobers at screen centre x, 45% of the world height below centre,
                // at z 886.
                EffectsManager.GetInstance().WinCelebrationEffectsCtrller.SpawnChipDoobers(new[]{new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight*0.45f), 886)}, 5);
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_bonusTotal);
                ShowReward(PickData.Primary.FreeSpins.First(), "FREE SPINS");
            }
            yield return new WaitForSeconds(2f);

            // Alternates[i] goes to AllSymbols[i], which excludes this button. For example, if the
            // middle of three buttons is picked, alternate 0 goes to the first button and
            // alternate 1 to the third.
            for (int i = 0; i < PickData.Alternates.Count; i++)
            {
                if (PickData.Alternates[i].Chips.Count > 0)
                {
                    AllSymbols[i].GetComponent<SheerluckHoundButton>().ShowReward(PickData.Alternates[i].Chips.First(), "CHIPS", true);
                }
                else
                {
                    AllSymbols[i].GetComponent<SheerluckHoundButton>().ShowReward(PickData.Alternates[i].FreeSpins.First(), "\nFREE\nSPINS", true);
                }
            } 
           
            yield return new WaitForSeconds(2f);

            // freespins keeps its default of 0 on the chip path. Only the free spin path reads it.
            if (Chips)
            {
                (FSC as SheerluckHoundFreeSpinController).EndChipBonus();
            }
            else
            {
                StartCoroutine(FSC.BeginFreeSpins(freespins));
            }          
        }

        /// <summary>
        /// Returns the text to its hidden state, scale 0.01 at local z -11 with white colours, then
        /// plays the "Reset" animator state.
        /// </summary>
        public void Reset()
        {
            this.transform.Find("Text/GodRays").gameObject.SetActive(false);
            this.transform.Find("Text").localScale = new Vector3(0.01f, 0.01f, 1f);
            this.transform.Find("Text").localPosition = new Vector3(0, 0, -11f);
            this.transform.Find("Text/Number").GetComponent<tk2dTextMesh>().color = Color.white;
            this.transform.Find("Text/Type").GetComponent<tk2dTextMesh>().color = Color.white;
            this.transform.Find("Text").gameObject.SetActive(false);
            this.ButtonPressedEvent -= CommitToServer;
            this.GetComponent<Animator>().CrossFade("Reset", 0.05f);
        }
    }
}
