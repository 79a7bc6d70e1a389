/*
 * Manages the saucer's seven drop points and the two gator sprites that alternate with each saucer
 * animation. A drop is claimed in three steps: run the `FindNextDropPoint` coroutine until it
 * finishes, read the chosen index with `GetNextDropPointIndex`, then pass that index to
 * `AcquireDropPoint`. `SetDropPointAvailable` marks points free or taken.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvvaRel.Games.Panda
{
    public class PandeMissileBonusShipController : MonoBehaviour
    {
        public SaucerObject saucer;
        public GameObject gatorLeft;
        public GameObject gatorRight;

        /// <summary>
        /// Parallel lists: entry i of `dropPointAvailable` says whether `dropPoints[i]` can be
        /// used.
        /// </summary>
        private IList<GameObject> dropPoints;
        private IList<bool> dropPointAvailable;
        private PandaMissileBonusSubView bonusSubview;
        /// <summary>
        /// Index found by the last search, or -1 while none is pending.
        /// </summary>
        private int nextAvilableDropPoint = -1;
        private float timeToWaitForDropPoint = .8f;
        // Use this for initialization
        void Start()
        {
            // Order matters here: the list index is the drop point number minus one.
            dropPoints = new List<GameObject>()
            {
                saucer.drop1,
                saucer.drop2,
                saucer.drop3,
                saucer.drop4,
                saucer.drop5,
                saucer.drop6,
                saucer.drop7
            };
            dropPointAvailable = new List<bool>() { true, true, true, true, true, true, true };
            bonusSubview = GetComponent<PandaMissileBonusSubView>();
            Vector3 pos = saucer.transform.localPosition;
            // The saucer is moved onto the sub-view's gameplay depth.
            pos.z = bonusSubview.gameplayZDepth;
            saucer.transform.localPosition = pos;
        }

        /// <summary>
        /// Out-of-range indexes are ignored rather than throwing.
        /// </summary>
        public void SetDropPointAvailable(int index, bool val)
        {
            if (index < 0 || index >= dropPointAvailable.Count)
            {
                return;
            }
            dropPointAvailable[index] = val;
        }

        /// <summary>
        /// Picks a random start and scans forward circularly for a free point. Example: a random
        /// value of 0.9 gives 6; if point 6 is taken, the scan wraps to 0, 1 and so on. If all
        /// seven are taken, it waits 0.8 seconds and tries again, so the coroutine only ends once
        /// some point has been freed.
        /// </summary>
        public IEnumerator FindNextDropPoint()
        {
            nextAvilableDropPoint = -1;
            while (nextAvilableDropPoint < 0)
            {
                // `Min` covers a random value of exactly 1.0, which would otherwise give index 7,
                // one past the end.
                int randomStart = Mathf.Min((int)(UnityEngine.Random.value * dropPointAvailable.Count), dropPointAvailable.Count - 1);
                for (int i = 0; i < dropPointAvailable.Count; i++)
                {
                    if (dropPointAvailable[randomStart])
                    {
                        nextAvilableDropPoint = randomStart;
                        break;
                    }
                    else
                    {
                        randomStart++;
                        randomStart %= dropPointAvailable.Count;
                    }
                }
                if (nextAvilableDropPoint < 0)
                {
                    yield return new WaitForSeconds(timeToWaitForDropPoint);
                }
            }
        }

        public int GetNextDropPointIndex()
        {
            return nextAvilableDropPoint;
        }

        /// <summary>
        /// Returns null for an out-of-range index. Otherwise it clears the pending index, so a new
        /// search is needed before the next acquire.
        /// </summary>
        public GameObject AcquireDropPoint(int index)
        {
            if (index < 0 || index >= dropPointAvailable.Count)
            {
                return null;
            }
            SetDropPointAvailable(nextAvilableDropPoint, false);
            GameObject retVal = dropPoints[index];
            nextAvilableDropPoint = -1;
            return retVal;
        }

        /// <summary>
        /// Ignores availability and may return a point that is currently taken.
        /// </summary>
        public GameObject GetRandomDropPoint()
        {
            int index = Mathf.Min((int)(UnityEngine.Random.value * dropPoints.Count), dropPoints.Count - 1);
            return dropPoints[index];
        }

        /// <summary>
        /// Flips the gator before every animation, then returns the saucer's own result for that
        /// animation.
        /// </summary>
        public float PlayAnim(SaucerAnim anim)
        {
            GatorSwitch();
            return saucer.PlayAnim(anim);
        }

        public bool IsAnimPlaying(SaucerAnim anim)
        {
            return saucer.IsAnimPlaying(anim);
        }

        public void GatorLeft()
        {
            gatorLeft.SetActive(true);
            gatorRight.SetActive(false);
        }
        public void GatorRight()
        {
            gatorLeft.SetActive(false);
            gatorRight.SetActive(true);
        }
        /// <summary>
        /// If neither gator is active, this shows the left one.
        /// </summary>
        public void GatorSwitch()
        {
            if (gatorLeft.activeSelf == true)
            {
                GatorRight();
            }
            else
            {
                GatorLeft();
            }
        }
    }
}
