/*
 * Drives the free-spin presentation: screen and button effects, dimming, the result banner and an
 * optional share button. coTriggerFreeSpinEffects turns the mode on or off. On it starts the
 * sparkle loop and both effects, and fades the SlotsBG objects to half brightness. Off it stops
 * the loop, waits for the clear pass and fades back. coShowFreeSpinResult builds a share action
 * when the win is large enough and hands it to coCreateFreeSpinText. The bShareButtonPressed flag
 * links coCreateFreeSpinText's wait to coCreateShareButton.
 */
namespace EvvaRel.Framework
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using EvvaRel.Audio;

  	public class FreeSpinEffectsController : EffectsControllerBase
  	{
        public string gameName;
        /// <summary>
        /// Set by coCreateShareButton when the share or close control is pressed, or when its
        /// lifetime expires. coCreateFreeSpinText waits on it.
        /// </summary>
        bool bShareButtonPressed = false;

        public IEnumerator coTriggerFreeSpinEffects(Vector3 planePos, Vector3 btnPos, string gameName, bool enabled)
        {
            this.gameName = gameName;
            // The objects to dim are collected when the call starts, so objects tagged later are
            // not faded.
            GameObject[] BG = GameObject.FindGameObjectsWithTag("SlotsBG");
            if (enabled)
            {
                SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_freespin_sparkle_loop, 0.5f, 0.0f, true);
                createScreenParticleEffect(planePos);
                createButtonParticleEffect(btnPos);
                float alpha = 1.0f;
                // Alpha drops by one per second of frame time, with a wait of at least 0.01 s
                // between steps. From 1 down to 0.5 this takes roughly half a second. The last dim
                // value is above 0.5.
                while (alpha > 0.5f)
                {
                    for (int i = 0; i < BG.Length; i++)
                    {
                        ScreenUtils.DimObjectRecursively(BG[i], alpha);
                    }
                    yield return new WaitForSeconds(0.01f);
                    alpha -= 1.0f * Time.deltaTime;
                }
                GameObject buttonIdleObj = EffectsManager.GetInstance().BtnIdleObj;
                if (buttonIdleObj != null)
                {
                    buttonIdleObj.SetActive(false);
                }

            }
            else if (!enabled)
            {
                SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_freespin_sparkle_loop);
                // Effects are cleared before the fade back, so the particles are gone while the
                // background brightens.
                yield return StartCoroutine(coClearEffects());
                float alpha = 0.5f;
                // Mirror of the fade-in, from 0.5 up to just under 1 at the same rate.
                while (alpha < 1.0f)
                {
                    for (int i = 0; i < BG.Length; i++)
                    {
                        ScreenUtils.DimObjectRecursively(BG[i], alpha);
                    }
                    yield return new WaitForSeconds(0.01f);
                    alpha += 1.0f * Time.deltaTime;
                }
                GameObject buttonIdleObj = EffectsManager.GetInstance().BtnIdleObj;
                if (buttonIdleObj != null)
                {
                    buttonIdleObj.SetActive(true);
                }
            }
        }

        void createScreenParticleEffect(Vector3 pos)
        {
            try
            {
                // Prefab path is the game name appended to a fixed prefix, loaded from that game's
                // bundle. The effect sits at z 340.
                AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(gameName), "prefabs/Slots/MPF/FreeSpinEffect" + gameName,
                    (GameObject go) =>
                    {
                        GameObject effect = GameObject.Instantiate(go);
                        effect.transform.position = new Vector3(pos.x, pos.y, 340.0f);
                        AddObjToClearList(effect);
                    });
            }
            catch { }
        }

        void createButtonParticleEffect(Vector3 pos)
        {
            AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/FreeSpinButtonEffect",
                (GameObject go) =>
                {
                    GameObject effect = GameObject.Instantiate(go);

                    // Offset 10 left, 4 up and 5 toward the camera from the button position.
                    effect.transform.position = pos + new Vector3(-10.0f, 4.0f, -5.0f);
                    AddObjToClearList(effect);
                }
            );
        }

        public IEnumerator coShowFreeSpinResult(long winTotal, bool onAutoSpin, float lifeTime = 4f)
        {
            System.Action shareAction = null;
            // A share is offered only when the total is at least six times the last wager, the
            // user is logged in and free-spin sharing is on. With a wager of 1,000, a 6,000 win
            // qualifies and 5,999 does not.
            bool won6xWager = winTotal >= 6L * GameManager.GetInstance().GetLastWageredAmount();
            if (won6xWager && DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance.IsLoggedIn && DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance.IsSharingFreeSpin)
            {
                // Cleared before a new share button can set it, so an earlier press does not end
                // this wait.
                bShareButtonPressed = false;
                shareAction = () => DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance.ShareFreeSpin(gameName, winTotal, delegate ()
                {
                    PSLog.Log("Free Spin shared on " + gameName);
                });
            }

            float destructiveLifeTime = lifeTime;
            System.Action tempshareAction = shareAction;

            // Waits for the whole banner. With a share action that means until share, close or
            // button timeout; otherwise for the full lifeTime.
            yield return StartCoroutine(coCreateFreeSpinText("FREE SPIN\nTOTAL", NumberFormatter.FormatNumber(winTotal, NumberFormatter.FORMATTING.SHORT, 2) + " CHIPS", 0.7f, 0.7f, destructiveLifeTime, tempshareAction));
        }

        public IEnumerator coCreateFreeSpinText(string messageTop, string messageBottom, float topScale = 0.7f, float bottomScale = 0.7f, float lifeTime = 3.5f, System.Action onShare = null)
        {
            GameObject freeSpinText = null;
            GameObject descText = null;
            // The callback makes two copies of the same win widget under the middle-center anchor:
            // one for the top line and one for the bottom line.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/ChipWinMedium",
                (GameObject prefab) =>
                {
                    freeSpinText = GameObjectUtils.AddAndPosition(prefab, ViewManager.GetInstance().GetCurrentViewController().viewAnchors.middleCenter.gameObject);
                    descText = GameObjectUtils.AddAndPosition(prefab, ViewManager.GetInstance().GetCurrentViewController().viewAnchors.middleCenter.gameObject);
                }
            );

            freeSpinText.AddComponent<EffectsControllerScriptBase>().LifeTime = lifeTime;
            tk2dTextMesh textComp = GameObjectUtils.GetChildGameObjectByName(freeSpinText, "ChipWinAmount").GetComponent<tk2dTextMesh> ();
            tk2dTextMeshUtils.SetText(textComp, messageTop);
            // Top line is raised 100 units plus 150 per unit of scale above 0.7. A topScale of 0.9
            // gives 130.
            freeSpinText.transform.Translate(new Vector3(0.0f, 100.0f + ((topScale - 0.7f) * 150f), 0.0f));

            descText.AddComponent<EffectsControllerScriptBase>().LifeTime = lifeTime;
            tk2dTextMesh descComp = GameObjectUtils.GetChildGameObjectByName(descText, "ChipWinAmount").GetComponent<tk2dTextMesh> ();
            tk2dTextMeshUtils.SetText(descComp, messageBottom);
            descText.transform.position = freeSpinText.transform.position;
            // Bottom line starts at the top line's position. It drops by the top text's
            // half-height plus a quarter of its own height, because extents are half sizes and are
            // halved again here.
            descText.transform.Translate(new Vector3(0.0f, -(textComp.gameObject.GetComponent<Renderer>().bounds.extents.y + descComp.gameObject.GetComponent<Renderer>().bounds.extents.y / 2.0f), 0.0f));

            AddObjToClearList(freeSpinText);
            AddObjToClearList(descText);

            StartCoroutine(coScaleBounceIn(freeSpinText, topScale));
            // Both bounces last 0.7 s; the top runs alongside while this waits for the bottom.
            yield return StartCoroutine(coScaleBounceIn(descText, bottomScale));

            if (onShare != null)
            {
                StartCoroutine(coCreateShareButton(lifeTime, onShare));
                // Ends when coCreateShareButton sets the flag, which it also does when its
                // lifetime runs out.
                yield return new WaitUntil(() => bShareButtonPressed);
            }
            else
            {
                yield return new WaitForSeconds(lifeTime);
            }
        }

        private IEnumerator coCreateShareButton(float lifeTime, System.Action callback)
        {
            GameObject CreatedObj = null;
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/FB-ShareButton",
                (GameObject prefab) =>
                {

                    GameObject btnObj = GameObjectUtils.AddAndPosition(prefab, ViewManager.GetInstance().GetCurrentViewController().viewAnchors.lowerCenter.gameObject);
                    CreatedObj = btnObj;
                    BaseButton btnComp = btnObj.GetComponent<BaseButton>();
                    // The main button runs the share callback, removes itself and releases the
                    // banner's wait.
                    btnComp.ButtonPressedEvent += (BaseButton button) =>
                    {
                        callback();
                        if (btnObj != null)
                        {
                            GameObject.Destroy(btnObj);
                        }
                        bShareButtonPressed = true;
                    };
                    Util.SetLayerRecursively(btnObj, 13); //Make sure it is on top of BG blur

                    btnObj.AddComponent<EffectsControllerScriptBase>().LifeTime = lifeTime;
                    btnObj.transform.localPosition = new Vector3(0.0f, 270.0f, 0.0f);
                    btnObj.SetActive(true);

                    // The MaskCollider child closes the button and releases the wait without
                    // sharing.
                    Transform talkBubbleCollider = btnObj.transform.FindChild("MaskCollider");
                    btnComp = talkBubbleCollider.GetComponent<BaseButton>();
                    btnComp.ButtonPressedEvent += (BaseButton button) =>
                    {
                        if (btnObj != null)
                        {
                            GameObject.Destroy(btnObj);
                        }
                        bShareButtonPressed = true;
                    };
                }
            );

            // If nothing was pressed, the button is removed after lifeTime and the flag is set, so
            // the waiting banner always finishes.
            yield return new WaitForSeconds(lifeTime);
            if (CreatedObj != null)
            {
                GameObject.Destroy(CreatedObj);
            }
            bShareButtonPressed = true;
        }

        /// <summary>
        /// Scales from zero to 1.3 times the target over 0.4 s, then settles to the target over 0.3
        /// s, with z fixed at 1. A target of 0.7 peaks at 0.91 before settling back.
        /// </summary>
        IEnumerator coScaleBounceIn (GameObject go, float targetScale)
        {
            go.transform.localScale = new Vector3 (0.0f, 0.0f, 1.0f);
            GoTween goUp = go.transform.scaleTo (0.4f, new Vector3 (targetScale * 1.3f, targetScale * 1.3f, 1.0f));
            goUp.easeType = GoEaseType.CubicIn;
            yield return new WaitForSeconds (0.4f);

            GoTween stableTween = go.transform.scaleTo (0.3f, new Vector3 (targetScale, targetScale, 1.0f));
            stableTween.easeType = GoEaseType.BackOut;
            yield return new WaitForSeconds (0.3f);
        }

    }
}
