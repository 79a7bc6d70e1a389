/*
 * Builds this game's chat dialogs from asset-bundle prefabs anchored to the view's upper-left
 * corner at offset (-200, -400). The two-box version registers its dialog with DialogManager so it
 * does not pause the game. It puts the given character in the top box and HAL in the bottom one,
 * and points the close, back and cancel slots at one button. It then types the two lines in turn.
 * Callers run both methods as coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CPDialogController
    {
        private NinePointAnchor viewAnchors;

        public CPDialogController(NinePointAnchor v)
        {
            viewAnchors = v;
        }

        //Used to add a two-box dialog with a character and Hal
        public IEnumerator AddDoubleDialog(CPCheckBoxController.Characters Character, String messageName, String TopTextBoxText = "", String BottomTextBoxText = "")
        {
            // Set only inside the load callback; if that never runs they stay null and the talking
            // steps below are skipped.
            CPCheckBoxController TopTextBox = null;
            CPCheckBoxController BottomTextBox = null;

            // Timeline: .65 s wait, prefab load, 1 s, top line, 2 s, then HAL's sound and bottom
            // line, which begins 2 s after the top line whatever its length.
            yield return new WaitForSeconds(.65f);
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "prefabs/DigBonus/DoubleCPChatBox", prefab =>
            {
                var dialogObj = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperLeft, new Vector3(-200, -400, 0));

                var dialog = dialogObj.AddComponent<CPDialog>();
                DialogManager.GetInstance().AddDialog(dialogObj, DialogManager.DialogTagEnum.None);
                dialog.shouldPauseGame = false;

                TopTextBox = dialogObj.transform.Find("Body/CPChatBox1").gameObject.AddComponent<CPCheckBoxController>();
                TopTextBox.Initialize();
                TopTextBox.ChangeCharacter(Character);
                BottomTextBox = dialogObj.transform.Find("Body/CPChatBox2").gameObject.AddComponent<CPCheckBoxController>();
                BottomTextBox.Initialize();
                BottomTextBox.ChangeCharacter(CPCheckBoxController.Characters.HAL);

                // One ScalingButton sends messageName to the subview, and the same object fills
                // the close, back and cancel slots, so every way out sends the same message.
                var closeButton = dialogObj.transform.Find("Body/CloseButton").gameObject.AddComponent<ScalingButton>();
                closeButton.targetObject = ScreenUtils.GetSubview().gameObject;
                closeButton.messageName = messageName;

                dialog.closeButton = closeButton.gameObject;
                dialog.closeButtonAvailable = true;
                dialog.backButton = closeButton.gameObject;
                dialog.cancelButton = closeButton.gameObject;
            }, false, false, false, true);

            yield return new WaitForSeconds(1.0f);

            if (TopTextBox != null)
            {
                TopTextBox.BeginTalking(TopTextBoxText, .02f);
            }
            yield return new WaitForSeconds(2.0f);
            if (BottomTextBox != null)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_HAL, 1, 0);
                BottomTextBox.BeginTalking(BottomTextBoxText, .02f);
            }
        }

        //Used to add a simple dialog from Hal
        public IEnumerator AddSingleDialog()
        {
            // Only instantiates and anchors the prefab; no chat box controller, dialog
            // registration or text is set up here.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "prefabs/DigBonus/CPChatBox", prefab =>
            {
                viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperLeft, new Vector3(-200, -400, 0));
            }, false, false, false, true);
        }
    }
}
