/*
 * Builds and drives the on-screen parts of a missile bonus round: a running total meter, a waves
 * counter, a freeze message, flying credit tokens, and the intro, win and lose dialogs. Each Set*
 * method clones a template object, hides the template and parents the clone to this object at a
 * fixed offset, so these setters must run before the methods that use their clones.
 * `SetTotalMeter` and `SetWavesMeter` read `subView`, which is only filled in `Start`, so they
 * depend on `Start` having run. `AddToTotal` needs both `SetCreditDoober` and `SetTotalMeter`. The
 * dialog methods are coroutines that report the player's OK press back to the game controller
 * found on the same object.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Games.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Panda
{
    public class PandeMissileBonusDialogController : MonoBehaviour
    {
        /// <summary>
        /// Template that is kept hidden; `AddToTotal` clones it once per award.
        /// </summary>
        protected GameObject creditDoober;
        protected GameObject freezeText;
        protected GameObject totalMeter;
        protected GameObject wavesMeter;

        /// <summary>
        /// Counter on the total meter clone; credit tokens feed their values into it.
        /// </summary>
        protected RollUpTextField totalRollup;
        protected PandaMissileBonusGameController gameController;

        protected PandaMissileBonusSubView subView;

        /// <summary>
        /// Extra downward stagger for the next credit token; it cycles 0, 60, 120, 180, 240 and
        /// then back to 0.
        /// </summary>
        protected int currentYOffset;

        // Use this for initialization
        void Start()
        {
            // Both components are read from this same GameObject, so they must be attached next to
            // this controller.
            gameController = GetComponent<PandaMissileBonusGameController>();
            subView = GetComponent<PandaMissileBonusSubView>();
        }

        /// <summary>
        /// Places a clone of the meter 190 units right and 250 units below the upper-left view
        /// anchor, with z at -10.
        /// </summary>
        public void SetTotalMeter(GameObject go)
        {
            Vector3 position = subView.viewAnchors.upperLeft.gameObject.transform.localPosition;

            totalMeter = Instantiate(go);
            // The caller's template is hidden so that only the clone stays visible.
            go.SetActive(false);
            totalMeter.transform.parent = this.transform;

            Vector3 newPos = position;
            newPos.x += 190;
            newPos.y -= 250;
            newPos.z = -10;
            totalMeter.SetActive(true);
            totalMeter.transform.localPosition = newPos;
            totalRollup = totalMeter.GetComponent<RollUpTextField>();
            // The counter is set to the short number format.
            totalRollup.FormattingOptions = NumberFormatter.FORMATTING.SHORT;

        }

        /// <summary>
        /// The clone sits 150 units left and 250 units below the upper-right anchor, and stays
        /// hidden until `WavesRemaining` reports a nonzero count.
        /// </summary>
        public void SetWavesMeter(GameObject go)
        {
            Vector3 position = subView.viewAnchors.upperRight.gameObject.transform.localPosition;
            wavesMeter = Instantiate(go);
            go.SetActive(false);
            wavesMeter.transform.parent = transform;
            Vector3 newPos = position;
            newPos.x -= 150;
            newPos.y -= 250;
            newPos.z = -10;
            wavesMeter.transform.localPosition = newPos;
            wavesMeter.SetActive(false);
        }

        /// <summary>
        /// Zero hides the counter; any other value, negatives included, shows it and writes the
        /// number into its text mesh.
        /// </summary>
        public void WavesRemaining(int waves)
        {
            if (waves == 0)
            {
                wavesMeter.SetActive(false);
            }
            else
            {
                wavesMeter.SetActive(true);
                tk2dTextMesh wavesText = wavesMeter.GetComponent<tk2dTextMesh>();
                wavesText.text = waves.ToString();
            }

        }

        /// <summary>
        /// The x, y and z of the copied position are all overwritten, so the clone always ends up
        /// at local (0, -180, -10), hidden until `FreezeTextOn`.
        /// </summary>
        public void SetFreezeText(GameObject go)
        {
            freezeText = Instantiate(go);
            go.SetActive(false);
            freezeText.transform.parent = transform;
            Vector3 newPos = transform.localPosition;
            newPos.x = 0;
            newPos.y = -180;
            newPos.z = -10;
            freezeText.SetActive(false);
            freezeText.transform.localPosition = newPos;
        }

        /// <summary>
        /// Unlike the other setters, this keeps the given object itself as the template and does
        /// not clone it.
        /// </summary>
        public void SetCreditDoober(GameObject go)
        {
            creditDoober = go;
            go.SetActive(false);
        }

        public void FreezeTextOn()
        {
            freezeText.SetActive(true);
        }

        public void FreezeTextOff()
        {
            freezeText.SetActive(false);
        }

        /// <summary>
        /// Spawns a credit token and animates it into the total meter, which adds `val` to the
        /// rollup. With no usable start position, tokens stack below the meter. The first call goes
        /// 100 units down, the next 160, then 220, 280 and 340, after which the stagger wraps back
        /// to 100.
        /// </summary>
        public void AddToTotal(int val, Vector3 startPos)
        {
            GameObject dooberObject = Instantiate(creditDoober);
            dooberObject.SetActive(true);
            dooberObject.transform.parent = transform;
            Vector3 position = totalMeter.transform.localPosition;
            CreditDooberObject dooberController = dooberObject.GetComponent<CreditDooberObject>();
            position.y -= (100 + currentYOffset);
            // The stagger advances on every call, even when `startPos` is used instead of it.
            currentYOffset += 60;
            currentYOffset %= 300;
            // A z at or below -9999 marks "no start position", so the staggered spot below the
            // meter is used.
            if (startPos.z > -9999)
            {
                position = startPos;
            }
            dooberObject.transform.localPosition = position;
            // The token gets the offset from its start to the meter, so it travels relative to
            // where it was placed.
            dooberController.StartAnimation(totalRollup, val, (totalMeter.transform.localPosition - position));

        }

        /// <summary>
        /// Because this is a coroutine, it does nothing unless the caller starts it with
        /// StartCoroutine. After one second it closes any open dialogs and loads the shared bonus
        /// dialog prefab from the Panda bundle.
        /// </summary>
        public IEnumerator ShowIntroDialog()
        {
            yield return new WaitForSeconds(1);
            DialogManager.GetInstance().DismissAllDialogs();
            DialogManager.GetInstance().ShowDialogInAssetBundle(
                ConfigManager.Config.GetBundleForGame("Panda"),
                "Prefabs/Bonus/MissileBonusIntroDialog",
                delegate (Dialog d) 
                {
                    // The setup only runs when the dialog loaded; a null dialog is skipped
                    // silently, so the OK callback is never wired.
                    if (d != null)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Panda"),
                            SoundList.pandabonus_dialog_generic);
                        // Pressing OK plays the click sound and tells the game controller the
                        // intro was accepted.
                        d.SetOkCallback(
                            delegate (Dialog dialog) 
                            {
                                SoundManager.GetInstance().PlaySoundEffect(
                                    ConfigManager.Config.GetBundleForGame("Panda"),
                                        SoundList.pandabonus_dialog_click);
                                gameController.SetOKIntroPressed();
                            }
                        );

                        // One prefab serves all three dialogs. The intro shows only the intro
                        // message and labels the OK button "Go".
                        d.transform.Find("Body/TurnOffSprites/MessageIntro").gameObject.SetActive(true);
                        d.transform.Find("Body/TurnOffSprites/MessageWin").gameObject.SetActive(false);
                        d.transform.Find("Body/TurnOffSprites/MessageLose").gameObject.SetActive(false);
                        d.transform.Find("Body/NP-okButton/Base/Continue").gameObject.SetActive(false);
                        d.transform.Find("Body/NP-okButton/Base/Go").gameObject.SetActive(true);
                    }
                },
                DialogManager.DialogTagEnum.None
            );
        }

        /// <summary>
        /// Works like `ShowIntroDialog` but with the win message, a "Continue" button and the large
        /// dialog sound; OK reports that the outro was accepted.
        /// </summary>
        public IEnumerator ShowWinDialog(int credits)
        {
            yield return new WaitForSeconds(1);
            DialogManager.GetInstance().DismissAllDialogs();
            DialogManager.GetInstance().ShowDialogInAssetBundle(
                ConfigManager.Config.GetBundleForGame("Panda"),
                "Prefabs/Bonus/MissileBonusIntroDialog",
                delegate (Dialog d)
                {
                    if (d != null)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(
                            ConfigManager.Config.GetBundleForGame("Panda"),
                                SoundList.pandabonus_dialog_large);
                        d.SetOkCallback(
                            delegate (Dialog dialog)
                            {
                                SoundManager.GetInstance().PlaySoundEffect(
                                    ConfigManager.Config.GetBundleForGame("Panda"),
                                        SoundList.pandabonus_dialog_click);
                                gameController.SetOKOutroPressed();
                            }
                        );

                        d.transform.Find("Body/TurnOffSprites/MessageIntro").gameObject.SetActive(false);
                        d.transform.Find("Body/TurnOffSprites/MessageWin").gameObject.SetActive(true);
                        d.transform.Find("Body/TurnOffSprites/MessageLose").gameObject.SetActive(false);
                        d.transform.Find("Body/NP-okButton/Base/Continue").gameObject.SetActive(true);
                        d.transform.Find("Body/NP-okButton/Base/Go").gameObject.SetActive(false);
                    }
                },
                DialogManager.DialogTagEnum.None
            );
        }

        /// <summary>
        /// Mirrors `ShowWinDialog` but shows the lose message and plays the lose sound; OK goes to
        /// the same outro notification.
        /// </summary>
        public IEnumerator ShowLoseDialog(int credits)
        {
            yield return new WaitForSeconds(1);
            DialogManager.GetInstance().DismissAllDialogs();
            DialogManager.GetInstance().ShowDialogInAssetBundle(
                ConfigManager.Config.GetBundleForGame("Panda"),
                "Prefabs/Bonus/MissileBonusIntroDialog",
                delegate (Dialog d)
                {
                    if (d != null)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(
                            ConfigManager.Config.GetBundleForGame("Panda"),
                                SoundList.pandabonus_dialog_lose);
                        d.SetOkCallback(
                            delegate (Dialog dialog)
                            {
                                SoundManager.GetInstance().PlaySoundEffect(
                                    ConfigManager.Config.GetBundleForGame("Panda"),
                                        SoundList.pandabonus_dialog_click);
                                gameController.SetOKOutroPressed();
                            }
                        );

                        d.transform.Find("Body/TurnOffSprites/MessageIntro").gameObject.SetActive(false);
                        d.transform.Find("Body/TurnOffSprites/MessageWin").gameObject.SetActive(false);
                        d.transform.Find("Body/TurnOffSprites/MessageLose").gameObject.SetActive(true);
                        d.transform.Find("Body/NP-okButton/Base/Continue").gameObject.SetActive(true);
                        d.transform.Find("Body/NP-okButton/Base/Go").gameObject.SetActive(false);
                    }
                },
                DialogManager.DialogTagEnum.None
            );
        }
    }
}
