/*
 * Flies a bonus-collect object from its spawn point to a target on a path built from eight control
 * points, then spawns a burst effect at the target. InitParams must run first: it shows one
 * surfboard picked by the current surfer number, places the object, builds the control points in
 * cp and starts MoveToPosition. The move runs for a fixed time, and a second clock started in
 * Start can cut it short by snapping to Destination. While a Popsicle is attached, its waitForSpin
 * flag stays true from InitParams until the flight finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models.Games.ValraVex;
using UnityEngine;

//for popsicles
using EvvaRel.Framework;

namespace EvvaRel.Games.ValraVex
{
    class MBDooberFlyScript : DooberFlyScript
    {

        public float flyTime = 20;
        /// <summary>
        /// Set in Start. MoveToPosition measures controlTime from it, so the two clocks are
        /// independent of each other.
        /// </summary>
        protected float startTime;
        private float startDelay = 1.0f;
        public bool orientDoober = false;
        /// <summary>
        /// Eight points fed to BezierCurve.Bezier8. MoveToPosition reads them only when all eight
        /// exist.
        /// </summary>
        protected List<Vector3> cp;
        private bool hasCreatedHitEffect;

        public GameObject catSurfboard;
        public GameObject daxSurfboard;
        public GameObject finnSurfboard;

        public void Start()
        {
            // Start runs before the first frame, so the flight clock begins when the object
            // becomes active, not when InitParams is called.
            startTime = Time.time; //Record current time

        }


        public override void InitParams(Vector3 pos, Vector3 dest, Vector3 offset, GameObject meterBurstPrefab, Popsicle popsicle = null)
        {
            // Holding waitForSpin keeps the popsicle from proceeding until MoveToPosition clears
            // it after the flight.
            if (popsicle != null) { CurrentPopsicle = popsicle; CurrentPopsicle.waitForSpin = true; }

            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            int currentSurferNum = 0;
            if (metaData != null && metaData.MidGame != null && metaData.MidGame.Length > 0)
            {
                // The server's surfer number is one-based, so number 1 becomes case 0. With no
                // metadata the value stays 0, which also shows daxSurfboard. Numbers outside 1–3
                // show no board.
                currentSurferNum = metaData.MidGame.First().CurrentOrTargetSurferNumber - 1;
            }

            switch (currentSurferNum)
            {
                case 0:
                    daxSurfboard.SetActive(true);
                    break;
                case 1:
                    finnSurfboard.SetActive(true);
                    break;
                case 2:
                    catSurfboard.SetActive(true);
                    break;
            }

            MeterBurstPrefab = meterBurstPrefab;

            // Shifted one unit right of the given spawn point. This shifted position becomes
            // cp[0].
            transform.position = pos + offset + Vector3.right;
            Destination = dest;

            cp = new List<Vector3>();
            for (int i = 0; i < 8; i++)
            {
                cp.Add(transform.position);
            }
            Vector3 x, y;
            x = Vector3.right * (Destination - transform.position).x;
            y = Vector3.up * (Destination - transform.position).y;
            // Only the X and Y offsets to Destination are added, so the end point keeps the start
            // Z.
            cp[7] += x + y;

            // Relative to start X: cp[1] is at −150, cp[2] at −75, cp[3] at −105 (cp[2] − 30) and
            // cp[4] at −10. cp[5] and cp[6] repeat the end point.
            cp[1] = cp[0] + new Vector3(-150, 0);
            cp[2] = cp[0] + new Vector3(-75, 0);
            cp[3] = cp[2] + new Vector3(-30, 0);
            cp[4] = cp[0] + new Vector3(-10, 0);
            cp[5] = cp[7] + new Vector3(0, 0);
            cp[6] = cp[7] + new Vector3(0, 0);

            StartCoroutine(MoveToPosition(gameObject, Destination, 1.5f, meterBurstPrefab));
        }



        public override IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab)
        {
            float elapsedTime = 0;
            newPosition = new Vector3(newPosition.x, newPosition.y, target.transform.position.z);


            // A one-second pause before movement, on top of the startDelay already built into
            // controlTime.
            yield return new WaitForSeconds(1f);

            float deltaT = 0;
            while (elapsedTime < time)
            {
                // Progress fraction from 0 to just under 1. For example, with time 1.5 and
                // elapsedTime 0.75 the curve is sampled at 0.5.
                deltaT = elapsedTime / time;

                float currentTime = Time.time;
                // Seconds since Start, less the one-second delay, as a fraction of flyTime. For
                // example, 11 s after Start gives (11 − 1) / 20 = 0.5. Past 21 s the value exceeds
                // 1 and the object is pinned to Destination.
                float controlTime = (currentTime - startTime - startDelay) / flyTime;


                float bezierTime = deltaT;
                if (controlTime <= 1 && cp.Count >= 8)
                {
                    transform.position = BezierCurve.Bezier8(cp[0], cp[1], cp[2], cp[3], cp[4], cp[5], cp[6], cp[7], bezierTime);
                }
                else
                {
                    transform.position = Destination;
                }


                if (controlTime <= 1)
                {
                    Vector3 flyForwardPos = BezierCurve.Bezier8(cp[0], cp[1], cp[2], cp[3], cp[4], cp[5], cp[6], cp[7], bezierTime + 0.02f);
                    Vector3 flyDirection = flyForwardPos - transform.position;
                    // The direction of travel rotated a quarter turn in the XY plane (x, y becomes
                    // y, −x). It serves as the up vector, so the sprite banks with its path.
                    Vector3 upVector = new Vector3(flyDirection.y, -flyDirection.x, flyDirection.z);
                    if (orientDoober)
                    {
                        transform.LookAt(transform.position + Vector3.forward, upVector);
                    }
                }


                elapsedTime += Time.deltaTime;
                // Waits to the end of each frame. Progress comes from accumulated Time.deltaTime,
                // not from frame count.
                yield return new WaitForEndOfFrame();
            }

            if (elapsedTime >= time)
            {
                // The guard keeps the burst to a single spawn. The burst is registered with the
                // win-celebration clear list so it is removed with the other celebration effects.
                if (!hasCreatedHitEffect)
                {
                    GameObject meterBurst = Instantiate(MeterBurstPrefab);
                    meterBurst.transform.position = Destination;
                    hasCreatedHitEffect = true;
                    SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(meterBurst);
                    Destroy(gameObject);
                    if (CurrentPopsicle != null) { CurrentPopsicle.waitForSpin = false; }
                    Destroy(target);
                }
                gameObject.SetActive(false);

                if (CurrentPopsicle != null) { CurrentPopsicle.waitForSpin = false; }


            }
        }
    }
}
