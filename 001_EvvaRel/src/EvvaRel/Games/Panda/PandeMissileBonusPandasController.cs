/*
 * Drives three pandas as one group: it points them at a shared target and sets the same pose on
 * all of them. `Start` registers this controller with each panda. Firing is guarded by a flag, so
 * repeated fire calls start the looping laser sound and the beams only once until
 * `StopFireAtTarget` clears the flag.
 */
using UnityEngine;
using EvvaRel.Games.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Panda
{
    public class PandeMissileBonusPandasController : MonoBehaviour
    {
        public PandaObject panda1;
        public PandaObject panda2;
        public PandaObject panda3;
        /// <summary>
        /// Set on the first fire call and cleared only by `StopFireAtTarget`; later fire calls are
        /// ignored in between, even ones with a new target.
        /// </summary>
        private bool areFiring;
        // Use this for initialization
        void Start()
        {
            panda1.SetController(this);
            panda2.SetController(this);
            panda3.SetController(this);
        }


        public void FireAtTarget(GameObject target)
        {
            if (!areFiring)
            {
                areFiring = true;
                // The laser sound is played as a loop and runs until `StopFireAtTarget` stops it
                // by name.
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_laser_loop, 0.5f, 0f, true);
                panda1.FireBeam(target);
                panda2.FireBeam(target);
                panda3.FireBeam(target);
            }
        }

        public void StopFireAtTarget()
        {
            areFiring = false;
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.pandabonus_laser_loop);
            // Each panda is null-checked here, unlike in the other methods, so stopping still
            // works when a panda reference is missing or destroyed.
            if (panda1 != null)
            {
                panda1.StopFireBeam();
            }
            if (panda2 != null)
            {
                panda2.StopFireBeam();
            }
            if (panda3 != null)
            {
                panda3.StopFireBeam();
            }
        }

        public void SetPose(PandaPose pose)
        {
            panda1.SetPose(pose);
            panda2.SetPose(pose);
            panda3.SetPose(pose);
        }
    }
}
