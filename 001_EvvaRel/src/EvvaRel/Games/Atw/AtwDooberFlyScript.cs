/*
 * Flies a reward object from a start point to a destination along a cubic Bezier curve in the x/y
 * plane, then spawns a burst effect there. InitParams stores the endpoints, places the object,
 * builds the control points and starts the MoveToPosition coroutine, which waits, moves the object
 * each frame, and on arrival creates the effect and removes the object. Start records the clock
 * that caps how long the curve is followed. While a linked Popsicle exists, its waitForSpin is
 * held true from InitParams until the flight ends. For the "Plane" symbol, Update also turns the
 * object toward the target after a one-second hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using UnityEngine;

namespace EvvaRel.Games.Atw
{
    internal class AtwDooberFlyScript : DooberFlyScript
    {
        private Vector3 position;
        private Vector3 target;
        protected float startTime;
        private float rotSpeed = 2.5f;
        public bool orientDoober;
        private bool waitForRewind = true;
        public float flyTime = 20f;
        private float startDelay = 1f;
        public string dooberSymbol = string.Empty;
        /// <summary>
        /// Bezier control points: index 0 is the start, 1 and 2 bend the path, and 3 is the end.
        /// Only indices 0 to 3 are read.
        /// </summary>
        protected List<Vector3> cp;

        private bool hasCreatedHitEffect;

        public AtwDooberFlyScript()
        {
        }

        public void Start()
        {
            startTime = Time.time;
        }

        public override void InitParams(Vector3 pos, Vector3 dest, Vector3 offset, GameObject meterBurstPrefab, Popsicle popsicle = null)
        {
            // Restores the hold so a reused object waits again before Update turns it.
            waitForRewind = true;
            target = dest;
            position = pos;
            if (popsicle != null)
            {
                CurrentPopsicle = popsicle;
                CurrentPopsicle.waitForSpin = true;
            }

            this.MeterBurstPrefab = meterBurstPrefab;
            // The flight starts 120 units to the right of pos + offset, not at pos.
            transform.position = pos + offset + (Vector3.right * 120f);
            Destination = dest;

            Vector3 distX = Vector3.right;
            Vector3 distY;

            // Splits the start-to-destination vector into its x and y parts, leaving out z, so
            // cp[3] lands on the destination's x and y at the start's depth.
            distX = distX * (Destination - transform.position).x;
            distY = Vector3.up * (Destination - transform.position).y;

            cp = new List<Vector3>();
            for (int i = 0; i < 8; i++)
            {
                cp.Add(transform.position);
            }
            
            cp[3] += (distX + distY);

            // Points away from dest, so cp[1] and cp[2] pull the curve back past the start before
            // it turns toward the destination. The two-argument Vector3 constructor sets z of
            // those points to 0.
            Vector3 flyDirection = pos - dest;
            flyDirection.Normalize();

            cp[1] = new Vector3(transform.position.x + flyDirection.x * 60, transform.position.y + flyDirection.y * 60);
            cp[2] = new Vector3(transform.position.x + flyDirection.x * 120, transform.position.y + flyDirection.y * 120);

            StartCoroutine(this.MoveToPosition(gameObject, Destination, .2f, meterBurstPrefab));
        }

        public void Update()
        {
            if (dooberSymbol == "Plane")
            {
                // Each frame while waitForRewind is true starts another one-second timer. The
                // first timer to finish clears the flag.
                if (waitForRewind)
                {
                    StartCoroutine(this.WaitForRewindFunction());
                }
                else
                {
                    Quaternion targetRotation = Quaternion.LookRotation(target - position, Vector3.up);
                    // Zeroes the x and y parts of the look rotation before the Slerp, so only its
                    // remaining z and w parts shape the turn.
                    targetRotation.x = 0;
                    targetRotation.y = 0;
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotSpeed * Time.deltaTime);
                }
            }
        }
        private IEnumerator WaitForRewindFunction()
        {
            yield return new WaitForSeconds(1f);
            waitForRewind = false;
        }

        public override IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab)
        {
            float elapsedTime = 0;
            // Keeps the moving object's own z, so only x and y are animated.
            newPosition = new Vector3(newPosition.x, newPosition.y, target.transform.position.z);
            yield return new WaitForSeconds(1.1f);
            float deltaT = 0;
            while (elapsedTime < time)
            {
                // deltaT is flight progress from 0 to 1. Squaring it eases in: at half the elapsed
                // time (0.1 of 0.2), the curve parameter is 0.25.
                deltaT = elapsedTime / time;

                // Counts from Start. After startDelay plus flyTime (1 + 20 seconds), the object
                // snaps to Destination instead of following the curve.
                float controlTime = (Time.time - startTime - startDelay) / flyTime;

                float bezierTime = (float)Math.Pow(deltaT, 2f);
                if (controlTime <= 1 && cp.Count >= 3)
                {
                    transform.position = BezierCurve.Bezier3(cp[0], cp[1], cp[2], cp[3], bezierTime);
                }
                else
                {
                    transform.position = Destination;
                }

                if (controlTime <= 1)
                {
                    // Samples a point 0.02 further along the curve. Its direction, turned 90
                    // degrees in the x/y plane, becomes the up vector, so the object banks along
                    // its path.
                    Vector3 flyForwardPos = BezierCurve.Bezier3(cp[0], cp[1], cp[2], cp[3], bezierTime + .02f);

                    Vector3 flyDirection = flyForwardPos - transform.position;
                    Vector3 up = new Vector3(flyDirection.y, -flyDirection.x, flyDirection.z);

                    if (orientDoober)
                    {
                        transform.LookAt(transform.position + Vector3.forward, up);
                    }
                }

                // Progress runs at one sixth of real time, so the 0.2 passed by InitParams takes
                // about 1.2 seconds after the 1.1-second wait.
                elapsedTime += Time.deltaTime / 6;
                yield return new WaitForEndOfFrame();
            }

            if (elapsedTime >= time)
            {
                if (!hasCreatedHitEffect)
                {
                    GameObject prefab = Instantiate(MeterBurstPrefab);
                    prefab.transform.position = Destination;
                    hasCreatedHitEffect = true;
                    SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(prefab);
                    // Unity's Destroy takes effect at the end of the frame, so the lines after it
                    // still run. Here target is the GameObject parameter, which InitParams passes
                    // as this object.
                    Destroy(gameObject);
                    if (CurrentPopsicle != null)
                    {
                        CurrentPopsicle.waitForSpin = false;
                    }

                    Destroy(target);
                }

                gameObject.SetActive(false);
                if (CurrentPopsicle != null)
                {
                    CurrentPopsicle.waitForSpin = false;
                }
            }
        }
    }
}
