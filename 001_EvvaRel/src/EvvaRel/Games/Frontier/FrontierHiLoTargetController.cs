/*
 * Sets up and drives the pair of higher and lower targets. init finds the Higher and Lower
 * children, points both scaling buttons at one response object and leaves them disabled. Enabling
 * toggles the buttons and tints the target tops white or grey. Shooting a target disables its
 * button, grows it and collapses the other to zero height, and spawns a gun shot effect unless
 * pastAction is set. init must run first, since every other method reads the fields it fills.
 */
using UnityEngine;

namespace EvvaRel.Games.Frontier
{
    public class FrontierHiLoTargetController : MonoBehaviour
    {
        GameObject gunShotFx;
        private Transform high;
        private Transform low;

        ScalingButton highButton;
        ScalingButton lowButton;

        /// <summary>
        /// Both targets start at scale 1.2 and disabled, so enableTargets has to be called before
        /// either can be pressed.
        /// </summary>
        public FrontierHiLoTargetController init(Transform parent, GameObject response, GameObject gunShotFx)
        {
            this.gunShotFx = gunShotFx;
            this.transform.parent = parent;
            this.transform.localPosition = Vector3.zero;                      
            this.high = this.transform.FindChild("Higher");
            this.low = this.transform.FindChild("Lower");
            low.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            high.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            highButton = high.GetComponentInChildren<ScalingButton>();
            lowButton = low.GetComponentInChildren<ScalingButton>();

            highButton.targetObject = response;
            lowButton.targetObject = response;

            disableTargets(true);
            return this;
        }

        public void disableTargets(bool pastAction = false)
        {
            setHighTargetEnabled(false, pastAction);
            setLowTargetEnabled(false, pastAction);
        }

        public void enableTargets(bool pastAction = false)
        {
            setHighTargetEnabled(true, pastAction);
            setLowTargetEnabled(true, pastAction);
        }

        public void hideTargets()
        {
            // A y scale of zero hides a target without deactivating it, so a later scaleTo can
            // bring it back.
            low.localScale = new Vector3(1.2f, 0, 1.2f);
            high.localScale = new Vector3(1.2f, 0, 1.2f);
        }

        /// <summary>
        /// With pastAction true no gun shot effect is spawned; the button, the scale and the other
        /// target change in the same way.
        /// </summary>
        public void SetHighTargetShot(bool pastAction = false)
        {
            if (!pastAction)
            {
                GameObject spawnFx = Instantiate(gunShotFx);
                spawnFx.transform.parent = highButton.transform;
                // The effect is parented to the button, placed 5 units along -z from it, and given
                // unit scale.
                spawnFx.transform.localPosition = Vector3.back * 5.0f;
                spawnFx.transform.localScale = Vector3.one;
            }

            highButton.GetComponent<ScalingButton>().SetButtonEnabled(false);
            // Over 0.25 seconds the shot target goes to height 1 while the other shrinks to height
            // 0.
            high.scaleTo(0.25f, new Vector3(1.2f, 1, 1.2f), false);
            low.scaleTo(0.25f, new Vector3(1.2f, 0, 1.2f), false);
        }

        public void SetLowTargetShot(bool pastAction = false)
        {
            if (!pastAction)
            {
                GameObject spawnFx = Instantiate(gunShotFx);
                spawnFx.transform.parent = lowButton.transform;
                spawnFx.transform.localPosition = Vector3.back * 5.0f;
                spawnFx.transform.localScale = Vector3.one;
            }

            lowButton.GetComponent<ScalingButton>().SetButtonEnabled(false);
            low.scaleTo(0.25f, new Vector3(1.2f, 1, 1.2f), false);
            high.scaleTo(0.25f, new Vector3(1.2f, 0, 1.2f), false);
        }

        public void setHighTargetEnabled(bool e, bool skipTween = false)
        {
            highButton.GetComponent<ScalingButton>().SetButtonEnabled(e);
            // Enabled targets get a white top and disabled ones a grey top.
            high.FindChild("Target Top").GetComponent<tk2dSprite>().color = e ? Color.white : Color.grey;
        }

        public void setLowTargetEnabled(bool e, bool skipTween = false)
        {
            lowButton.GetComponent<ScalingButton>().SetButtonEnabled(e);
            low.FindChild("Target Bottom").GetComponent<tk2dSprite>().color = e ? Color.white : Color.grey;
        }
    }
}
