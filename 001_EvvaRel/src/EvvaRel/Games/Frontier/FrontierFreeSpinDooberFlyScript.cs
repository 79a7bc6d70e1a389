/*
 * Flies a free-spin doober along an eight-point Bezier curve from near its spawn point to a
 * destination, then spawns a meter burst there and removes both itself and the target. InitParams
 * lays out the control points, marks the popsicle as waiting and starts MoveToPosition. That
 * coroutine waits, eases along the curve, snaps to the destination once the flight time is used
 * up, and releases the popsicle at the end. startTime is set in Start and gates when emission and
 * the sprite begin.
 */
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using UnityEngine;

namespace EvvaRel.Games.Frontier
{
    class FrontierFreeSpinDooberFlyScript : DooberFlyScript
    {
        protected float startTime;
        public float flyTime = 1.0f;
        public bool orientDoober = false;

        /// <summary>
        /// Seconds after Start before emission begins and before controlTime starts counting.
        /// </summary>
        float startDelay = 1.0f;

        /// <summary>
        /// Eight Bezier control points, built by InitParams and read by MoveToPosition.
        /// </summary>
        protected List<Vector3> cp;

        bool hasStartedEmitting = false;
        bool hasCreatedHitEffect = false;

        public void Start()
        {
            startTime = Time.time;
        }

        public override void InitParams(Vector3 pos, Vector3 dest, Vector3 offset, GameObject MeterBurstPrefab, Popsicle popsicle)
        {
            GameObject fire = GameObjectUtils.GetChildGameObjectByName(gameObject, "Rocket_Trail_Fire");
            GameObject smoke = GameObjectUtils.GetChildGameObjectByName(gameObject, "Rocket_Trail_Smoke");

            fire.SetActive(false);
            smoke.SetActive(false);

            if (popsicle != null)
            {
                CurrentPopsicle = popsicle;
                // Stays true until the flight finishes, so the popsicle waits for the doober.
                CurrentPopsicle.waitForSpin = true;
            }

            this.MeterBurstPrefab = MeterBurstPrefab;
            // The spawn point is pushed 120 units right of pos plus offset.
            gameObject.transform.position = pos + offset + Vector3.right * 120;
            Destination = dest;
            // Only the x and y distance to the destination is used, so the end point cp[7] keeps
            // the start's z.
            Vector3 xVec = Vector3.right * (Destination - this.gameObject.transform.position).x;
            Vector3 yVec = Vector3.up * (Destination - this.gameObject.transform.position).y;

            cp = new List<Vector3>();

            for (int i = 0; i < 8; i++)
            {
                cp.Add(gameObject.transform.position);
            }

            cp[7] += xVec + yVec;
            // The inner points are fixed offsets: the path bends right and up, rises 500 above the
            // start, loops back left, then approaches the end from below, 250 and then 100 under
            // it.
            cp[1] = cp[0] + new Vector3(200, 50);
            cp[2] = cp[0] + new Vector3(0, 500);
            cp[3] = cp[2] + new Vector3(-150, -150);
            cp[4] = cp[0] + new Vector3(-150, 0);
            cp[5] = cp[7] + new Vector3(100, -250);
            cp[6] = cp[7] + new Vector3(50, -100);

            fire.SetActive(true);
            smoke.SetActive(true);

            // With time 0.2 and elapsedTime growing by a fifth of each frame's delta, the loop
            // lasts about one second.
            StartCoroutine(MoveToPosition(this.gameObject, Destination, 0.2f, MeterBurstPrefab));
        }

        public override IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab)
        {
            float elapsedTime = 0;

            // The target's z is kept, so the final snap does not change depth.
            newPosition = new Vector3(newPosition.x, newPosition.y, target.transform.position.z);

            yield return new WaitForSeconds(1.1f);

            float deltaT = 0;
            while (elapsedTime < time)
            {
                deltaT = elapsedTime / time;

                // Emission, the sprite and the animation start once, on the first pass after
                // startDelay has passed since Start.
                if (!hasStartedEmitting && Time.time - startTime > startDelay)
                {
                    if (this.GetComponent<ParticleEmitter>() != null)
                        this.GetComponent<ParticleEmitter>().emit = true;
                    hasStartedEmitting = true;
                    if (SpriteObj != null)
                    {
                        SpriteObj.SetActive(true);
                    }
                    if (animatedSprite != null)
                    {
                        animatedSprite.Play();
                    }
                }

                if (!hasStartedEmitting)
                {
                    yield return new WaitForEndOfFrame();
                }

                float controlTime = (Time.time - startTime - startDelay) / flyTime;

                // Squaring the progress eases in: at loop progress 0.5 the curve parameter is
                // 0.25, so the doober starts slow and speeds up.
                double bezierTime = System.Math.Pow(deltaT, 2.0f);

                // Once controlTime passes 1, which is flyTime seconds after startDelay, the doober
                // is placed at the destination instead of on the curve.
                if (controlTime <= 1f && cp.Count >= 8)
                {
                    transform.position = BezierCurve.Bezier8(cp[0], cp[1], cp[2], cp[3], cp[4], cp[5], cp[6], cp[7], (float)bezierTime);
                }
                else
                {
                    transform.position = newPosition;
                }

                if (animatedSprite == null && controlTime <= 1f)
                {
                    // Samples the curve 0.02 further on to get the flight direction; up is that
                    // direction turned a quarter turn in the XY plane, and it is applied only when
                    // orientDoober is set.
                    Vector3 flyForwardPos = BezierCurve.Bezier8(cp[0], cp[1], cp[2], cp[3], cp[4], cp[5], cp[6], cp[7], (float)bezierTime + 0.02f);
                    Vector3 flyDirection = flyForwardPos - transform.position;
                    Vector3 up = new Vector3(flyDirection.y, -flyDirection.x, flyDirection.z);

                    if (orientDoober)
                    {
                        transform.LookAt(transform.position + Vector3.forward, up);
                    }
                }
                
                elapsedTime += Time.deltaTime / 5f;
                yield return new WaitForEndOfFrame();
            }

            //Create meter burst effect
            if (!hasCreatedHitEffect)
            {
                // The burst is registered with the win effects controller so it is cleared along
                // with the other celebration objects. Destroy is deferred to the end of the frame,
                // so the lines after it still run.
                GameObject newMeterBurst = Instantiate(MeterBurstPrefab);
                newMeterBurst.transform.position = Destination;
                hasCreatedHitEffect = true;
                SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(newMeterBurst);
                Destroy(this.gameObject);
                if (CurrentPopsicle != null)
                    CurrentPopsicle.waitForSpin = false;

                Destroy(target);
            }

            // Emission and the sprite are switched off, the object is deactivated, and the
            // popsicle is released again if it is set.
            if (this.GetComponent<ParticleEmitter>() != null)
                this.GetComponent<ParticleEmitter>().emit = false;
            if (SpriteObj != null)
                SpriteObj.SetActive(false);

            gameObject.SetActive(false);

            if (CurrentPopsicle != null)
                CurrentPopsicle.waitForSpin = false;
        }
    }
}
