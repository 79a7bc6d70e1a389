/*
 * Flies a free-spin doober along an eight-point curve to a destination, then shows a burst there.
 * InitParams, run as a coroutine, sets the start, destination, control points and timing. It may
 * also hold a Popsicle's waitForSpin flag. Start records the start time and hides the sprite
 * child. LateUpdate waits out startDelay, then shows the sprite and starts emitting, and moves the
 * doober by elapsed time. After flyTime it spawns the burst, releases the Popsicle and deactivates
 * itself.
 */
namespace EvvaRel.Framework
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

  	public class FreeSpinDooberFlyScript : MonoBehaviour
  	{
        protected float startTime;
        public float flyTime = 1.0f;
        private float lifeTime = 10.0f;
        public Vector3 Destination = Vector3.zero;
        public bool orientDoober = false;
        /// <summary>
        /// Curve control points; LateUpdate reads them only when all eight exist.
        /// </summary>
        protected List<Vector3> cp;
        private bool hasStartedEmitting = false;
        private bool hasCreatedHitEffect = false;
        /// <summary>
        /// The animated sprite wins over a plain sprite when choosing spriteObj. The choice also
        /// decides whether orientation is updated, which happens only without an animated sprite.
        /// </summary>
        private tk2dAnimatedSprite animatedSprite;
        private tk2dSprite sprite;
        private GameObject spriteObj;
        /// <summary>
        /// Seconds after Start before the doober appears and moves; it is set to zero for games
        /// whose name contains "mirage".
        /// </summary>
        private float startDelay = 1.0f;
        protected string gameName;
        protected Popsicle currentPopsicle;
        protected GameObject meterBurstPrefab;

        public virtual void Start()
        {
            // Elapsed time in LateUpdate is measured from here, so InitParams delays shift the
            // timing.
            startTime = Time.time;
            animatedSprite = gameObject.GetComponentInChildren<tk2dAnimatedSprite>();
            sprite = gameObject.GetComponentInChildren<tk2dSprite>();
            if (animatedSprite != null)
            {
                spriteObj = animatedSprite.gameObject;
            }
            else if (sprite != null)
            {
                spriteObj = sprite.gameObject;
            }
            if (spriteObj != null)
            {
                spriteObj.SetActive(false);
            }
            
        }

        public virtual IEnumerator InitParams(Vector3 pos, Vector3 dest, Vector3 offset, GameObject meterBurstPrefab, string _gameName = null, Popsicle popsicle = null)
        {
            if (popsicle != null)
            {
                currentPopsicle = popsicle;
                // Stays set until the doober hits its destination, is deactivated, or outlives
                // lifeTime.
                currentPopsicle.waitForSpin = true;
            }
            gameName = _gameName;
            this.meterBurstPrefab = meterBurstPrefab;
            // The offset is added and then the doober is moved 120 units right. With an offset of
            // Vector3.left * 60, the doober starts 60 units right of pos.
            transform.position = pos + offset + (Vector3.right * 120f);
            Destination = dest;
            // Only the x and y differences are kept, so the endpoint keeps the start's z.
            Vector3 xOffset = (Vector3.right) * (Destination.x - transform.position.x);
            Vector3 yOffset = (Vector3.up) * (Destination.y - transform.position.y);
            cp = new List<Vector3>();
            // Control points 0 to 6 stay at the start and only point 7 is shifted to the
            // destination's x and y.
            for (int i = 0; i < 8; i++)
            {
                cp.Add(transform.position);
            }
            if (_gameName.ToLower().Contains("ny"))
            {
                cp[7] += xOffset + yOffset;
                gameObject.layer = 1;
                // The doober sits on layer 1 for 0.6 s before moving to layer 8.
                yield return new WaitForSeconds(0.6f);
                transform.localScale = Vector3.one * 0.3f;
                gameObject.layer = 8;

                // Same scaleTo form as coScaleBounceIn, with the duration first: a bouncing
                // scale-up, then after 1.2 s a second tween.
                GoTween scaleUp = transform.scaleTo(0.8f, 120f);
                scaleUp.easeType = GoEaseType.BounceInOut;
                yield return new WaitForSeconds(1.2f);
                GoTween small = transform.scaleTo(0.9f, 60f);
            }
            else
            {
                cp[7] += xOffset + yOffset;
                gameObject.layer = 1;
                yield return new WaitForSeconds(0.6f);
                gameObject.layer = 8;
            }
            
            if (_gameName.ToLower().Contains("mirage"))
            {
                // Set after the earlier waits, so LateUpdate uses the zero delay only from then
                // on.
                startDelay = 0.0f;
            }
            yield return null;
        }
        
		void LateUpdate()
        {
            // Runs once: the first frame after startDelay shows the sprite, plays its animation
            // and turns on particle emission.
            if (!hasStartedEmitting && Time.time - startTime > startDelay )
            {
                if (GetComponent<ParticleEmitter>() != null)
                {
                    GetComponent<ParticleEmitter>().emit = true;
                }
                hasStartedEmitting = true;
                if (spriteObj != null)
                {
                    spriteObj.SetActive(true);
                }
                if (animatedSprite != null)
                {
                    animatedSprite.Play();
                }
            }
            if (!hasStartedEmitting) { return; }
            // Normalised flight progress. With startDelay 1 and flyTime 1, at 1.5 s after Start t
            // is 0.5. Squaring gives 0.25, so the doober starts slowly and speeds up.
            float t = (Time.time - startTime - startDelay) / flyTime;
            float t2 = (float)System.Math.Pow((double)t, 2.0);
            if (t <= 1f && cp.Count >= 8)
            {
                transform.position = BezierCurve.Bezier8(cp[0], cp[1], cp[2], cp[3], cp[4], cp[5], cp[6], cp[7], t2);
            }
            else
            {
                // Past the end of the flight, or with no curve, the doober is snapped to
                // Destination.
                transform.position = Destination;
            }
            if (animatedSprite == null && t <= 1.0f)
            {
                // A point 0.02 further along the curve gives the heading. perp is that heading
                // turned a quarter turn in the xy plane, and it becomes the up vector when
                // orientDoober is set.
                Vector3 nextPoint = BezierCurve.Bezier8(cp[0], cp[1], cp[2], cp[3], cp[4], cp[5], cp[6], cp[7], t2 + 0.02f);
                Vector3 dir = nextPoint - transform.position;
                Vector3 perp = new Vector3(dir.y, -dir.x, dir.z);

                if (orientDoober)
                {
                    transform.LookAt(transform.position + Vector3.forward, perp);
                }
            }
            if (Time.time - startTime - startDelay > lifeTime)
            {
                if (currentPopsicle != null)
                {
                    currentPopsicle.waitForSpin = false;
                }
                Destroy(gameObject);
            }
            // hasCreatedHitEffect keeps the burst to one instance. The Controller clears it with
            // the win-celebration effects.
            if (Time.time - startTime - startDelay > flyTime && !hasCreatedHitEffect)
            {
                GameObject hitEffect =  GameObject.Instantiate(meterBurstPrefab);
                hitEffect.transform.position = Destination;
                
                hasCreatedHitEffect = true;
                SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(hitEffect);
                if (currentPopsicle != null)
                {
                    currentPopsicle.waitForSpin = false;
                }
            }
            // After the flight the doober stops emitting, hides and deactivates, so LateUpdate
            // stops running.
            if (Time.time - startTime - startDelay > flyTime)
            {
                //stop the emission
                if (GetComponent<ParticleEmitter>() != null)
                {
                    GetComponent<ParticleEmitter>().emit = false;
                }
                if (spriteObj != null)
                {
                    spriteObj.SetActive(false);
                }
                gameObject.SetActive(false);
                if (currentPopsicle != null)
                {
                    currentPopsicle.waitForSpin = false;
                }

            }

        }
  	}
}
