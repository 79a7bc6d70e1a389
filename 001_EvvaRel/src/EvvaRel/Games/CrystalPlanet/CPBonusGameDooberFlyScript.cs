/*
 * Flies a spawned object in two timed legs. First it lerps from where it stands to the centre of
 * the screen at z -10 while growing to scale 2. It then spawns the first burst prefab there and
 * pauses 0.7 s. A second coroutine then lerps it to the given destination while shrinking it back
 * to scale 1, spawns the second burst, destroys the object and invokes the callback. InitParams
 * must run first: it caches the child sprite that each leg reactivates, and it starts the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Games.CrystalPlanet;
using UnityEngine;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CPBonusGameDooberFlyScript : MonoBehaviour
    {
        protected string gameName;
        protected tk2dSprite Sprite;
        protected Popsicle CurrentPopsicle;
        /// <summary>
        /// The object switched on at the start of each leg: the animated sprite's object when there
        /// is one, else the plain sprite's; null when neither exists, and then activation is
        /// skipped.
        /// </summary>
        protected GameObject SpriteObj;
        protected tk2dAnimatedSprite animatedSprite;
        /// <summary>
        /// dest is only carried through to the second leg; either burst prefab may be null, and
        /// that burst is then skipped.
        /// </summary>
        public virtual void InitParams(Vector3 dest, GameObject meterBurstPrefab1, GameObject meterBurstPrefab2, Action callBack)
        {
            animatedSprite = gameObject.GetComponentInChildren<tk2dAnimatedSprite>();
            Sprite = gameObject.GetComponentInChildren<tk2dSprite>();
            if (animatedSprite != null)
            {
                SpriteObj = animatedSprite.gameObject;
            }
            else
            {
                if (Sprite != null)
                {
                    SpriteObj = Sprite.gameObject;
                }
            }
            // 0.15 s is the first leg's duration only; the second leg's 0.25 s is fixed in
            // coMoveToPosition.
            StartCoroutine(coMoveToPosition(gameObject, dest, 0.15f, meterBurstPrefab1, meterBurstPrefab2, callBack));
        }

        /// <summary>
        /// newPosition plays no part in this leg, which always heads for the screen centre; it is
        /// forwarded unchanged to MoveToPositionPart2.
        /// </summary>
        public IEnumerator coMoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab1, GameObject meterBurstPrefab2, Action callBack)
        {
            float elapsedTime = 0;
            Vector3 startingPos = transform.position;
            Vector3 Scale = transform.localScale;

            // Screen pixel centre, using integer division, converted to world space. For example,
            // a 1080x1920 screen gives pixel (540, 960). The depth is then forced to -10.
            Vector3 endPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0));
            endPosition.z = -10;
            Vector3 newScale = new Vector3(2f, 2f, 1f);
            bool animationPlayed = false;
            if (SpriteObj != null) SpriteObj.SetActive(true);
            if (animatedSprite != null)
            {
                animatedSprite.Play();
                animationPlayed = true;
            }
            while (elapsedTime < time)
            {
                if (animatedSprite == null || animationPlayed)
                {
                    // t = elapsed / time. At 0.15 s and about 0.0167 s per frame, t rises by about
                    // 0.11 a frame for roughly nine frames, and the last t is still below 1.
                    target.transform.position = Vector3.Lerp(startingPos, endPosition, (elapsedTime / time));
                    target.transform.localScale = Vector3.Lerp(Scale, newScale, (elapsedTime / time));
                    elapsedTime += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }
            // The loop stops before t reaches 1, so position is snapped to the exact end; scale
            // keeps its last lerped value.
            target.transform.position = endPosition;
            if (meterBurstPrefab1 != null)
            {
                GameObject prefab = Instantiate(meterBurstPrefab1);
                prefab.transform.position = target.transform.position;
            }
            yield return new WaitForSeconds(0.7f);
            // Started as a new coroutine rather than yielded, so this one finishes immediately and
            // part two runs on its own.
            StartCoroutine(MoveToPositionPart2(target, newPosition, 0.25f, meterBurstPrefab2, callBack));
        }


        public IEnumerator MoveToPositionPart2(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab, Action callBack)
        {
            float elapsedTime = 0;
            Vector3 startingPos = transform.position;
            Vector3 Scale = transform.localScale;
            Vector3 newScale = new Vector3(1f, 1f, 1f);
            // Keeps the target's current depth, the -10 from leg one, so only x and y are
            // interpolated.
            newPosition = new Vector3(newPosition.x, newPosition.y, target.transform.position.z);
            bool animationPlayed = false;
            if (SpriteObj != null) SpriteObj.SetActive(true);
            if (animatedSprite != null)
            {
                animatedSprite.Play();
                animationPlayed = true;
            }
            while (elapsedTime < time)
            {
                if (animatedSprite == null || animationPlayed)
                {
                    target.transform.position = Vector3.Lerp(startingPos, newPosition, (elapsedTime / time));
                    target.transform.localScale = Vector3.Lerp(Scale, newScale, (elapsedTime / time));

                    elapsedTime += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }

            }
            target.transform.position = newPosition;
            if (meterBurstPrefab != null)
            {
                GameObject prefab = Instantiate(meterBurstPrefab);
                prefab.transform.position = target.transform.position;
            }

            // The object is destroyed before the callback runs; Unity defers the actual removal to
            // the end of the frame, so the callback still executes.
            Destroy(target);
            callBack.Invoke();
        }
    }
}
