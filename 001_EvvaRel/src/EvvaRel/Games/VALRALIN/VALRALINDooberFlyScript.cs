/*
 * Flies a collected-symbol sprite from a launch point to a meter target along a cubic Bezier
 * curve, then spawns a burst and hides the sprite. InitParams sets the launch position and control
 * points and starts MoveToPosition. MoveToPosition waits, moves the object every frame, and at the
 * end spawns the burst, releases any Popsicle's waitForSpin hold and hides the object. Update adds
 * a separate roll-only turn toward the target for the "Plane" symbol.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using EvvaRel.Framework;


namespace EvvaRel.Games.VALRALIN
{
    class VALRALINDooberFlyScript : DooberFlyScript
    {
        protected float startTime;
        Vector3 position;
        Vector3 target;
        public bool orientDoober;
        float rotSpeed = 2.5f;
        protected List<Vector3> cp;
        bool hasCreatedHitEffect;
        bool waitForRewind = true;
        
        public float flyTime = 20f;
        public string dooberSymbol = string.Empty;

        public new void Start()
        {
            startTime = Time.time; 
        }

        /***
         * Initialization function where the launch pad and the target reside
         * 
         */
        public override void InitParams(Vector3 pos, Vector3 dest, Vector3 offset, GameObject meterBurstPrefab, Popsicle popsicle = null)
        {
            waitForRewind = true;
            hasCreatedHitEffect = false;

            target = dest;
            position = pos;

            if(popsicle != null)
            {
                CurrentPopsicle = popsicle;
                CurrentPopsicle.waitForSpin = true;
            }

            this.MeterBurstPrefab = meterBurstPrefab;
            // Launches 120 units right of pos + offset; position keeps the unshifted pos for the
            // reset after landing.
            this.transform.position = (pos + offset) + (Vector3.right * 120);

            Destination = dest;

            Vector3 right = Vector3.right;
            Vector3 xOffset = right * (Destination - transform.position).x;
            
            Vector3 up = Vector3.up;
            Vector3 yOffset = up * (Destination - transform.position).y;

            cp = new List<Vector3>();

            for (int i = 0; i < 8; ++i)
            {
                cp.Add(transform.position);
            }

            // End point: the launch point moved to Destination in x and y, keeping the launch z.
            cp[3] += xOffset + yOffset;

            Vector3 forward = pos - dest;
            forward.Normalize();

            // The middle points sit 60 and 120 units back along the target-to-launch direction, so
            // the path first pulls away from the target and then curves in. These two points get a
            // z of 0.
            cp[1] = new Vector3(transform.position.x + (forward.x * 60), transform.position.y + (forward.y * 60));
            cp[2] = new Vector3(transform.position.x + (forward.x * 120), transform.position.y + (forward.y * 120));

            StartCoroutine(MoveToPosition(this.gameObject, Destination, 0.2f, meterBurstPrefab));
        }

        public void Update()
        {
            if(dooberSymbol == "Plane")
            {
                // While the flag is set, each frame starts another one-second wait, and the first
                // to finish clears it.
                if(waitForRewind)
                    StartCoroutine(WaitForRewindFunction());
                else
                {
                    Quaternion spinDir = Quaternion.LookRotation(target-position, Vector3.up);
                    // Zeroing x and y keeps only the z and w parts, so the slerp turns toward a
                    // roll rather than a full look rotation, closing 2.5 × deltaTime of the gap
                    // per frame.
                    spinDir.x = 0;
                    spinDir.y = 0;
                    transform.rotation = Quaternion.Slerp(transform.rotation,spinDir, rotSpeed*Time.deltaTime);
                }
            }
        }

        IEnumerator WaitForRewindFunction()
        {
            yield return new WaitForSeconds(1);
            waitForRewind = false;
        }

        /***
         * Move from one place to another, used to translate the doober from one place to another using a bezier curve.
         * 
         */
        public override IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab)
        {
            float elapsedTime = 0;

            newPosition = new Vector3 (newPosition.x, newPosition.y, target.transform.position.z);

            // 1.1 s pause before any movement.
            yield return new WaitForSeconds(1.1f);

            float deltaT = 0;
            while (elapsedTime < time)
            {
                // Progress from 0 to 1 through the flight. Squaring gives an ease-in, so halfway
                // through the time the curve is only a quarter along.
                deltaT = ((float)elapsedTime / (float)time);

                // With flyTime 20 and the 0.2 passed by InitParams, controlTime stays at most
                // 0.01, so the curve branch is taken.
                float controlTime = ((float) elapsedTime / flyTime);
                float bezierTime = (float) System.Math.Pow(deltaT, 2);

                if(controlTime <= 1f && cp.Count >= 3)
                {
                    transform.position = BezierCurve.Bezier3(cp[0], cp[1], cp[2], cp[3], bezierTime);
                }
                else
                {
                    transform.position = Destination;
                }

                if(controlTime <= 1f)
                {
                    Vector3 flyForwardPos = BezierCurve.Bezier3(cp[0], cp[1], cp[2], cp[3], (bezierTime + 0.02f));
                    Vector3 flyDirection = flyForwardPos - transform.position;
                    // The flight direction turned a quarter turn in x-y and used as up, so the
                    // sprite, still facing +z, banks along the path.
                    Vector3 upDir = new Vector3 (flyDirection.y, -flyDirection.x, flyDirection.z);

                    if(orientDoober)
                        transform.LookAt(transform.position + Vector3.forward, upDir);
                }

                // Elapsed time grows at a sixth of real time, so a time of 0.2 lasts 1.2 s after
                // the pause.
                elapsedTime += Time.deltaTime / 6;

                yield return new WaitForEndOfFrame();
            }   
            
            
            if(elapsedTime >= time)
            {
                // Guarded so the burst spawns once; it is registered with the win-celebration
                // controller to be cleared later.
                if(hasCreatedHitEffect == false)
                {
                    GameObject theBurst = Instantiate(MeterBurstPrefab);
                    theBurst.transform.position = Destination;
                    hasCreatedHitEffect = true;
                    SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(theBurst);                        
                    
                    if(CurrentPopsicle != null)
                        CurrentPopsicle.waitForSpin = false;
                    
                    gameObject.SetActive(false);
                    gameObject.transform.position = position;
                }
                
                gameObject.SetActive(false);
                
                if(CurrentPopsicle != null)
                {
                    CurrentPopsicle.waitForSpin = false;
                }
            }
        }   

    }
}
