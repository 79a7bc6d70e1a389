using System;
using System.Collections;
using UnityEngine;

namespace EvvaRel.Games.Melribex
{
    /*MelribexPickBonusCardRenderer: This class moderates the plunging animation of MELRIBEX bonus cards which succumb to 
     * gravity when clicked.
     */
    class MelribexPickBonusCard : PickBonusCard
    {
        private GameObject cardCenter;
        private GameObject cardLowerLeft;
        private GameObject cardLowerRight;

        public void Start()
        {
            cardCenter = gameObject.transform.Find("center").gameObject;
            cardLowerLeft = gameObject.transform.Find("lowerLeft").gameObject;
            cardLowerRight = gameObject.transform.Find("lowerRight").gameObject;
        }

        // Handles topping over event.
        protected override IEnumerator RevealCard(bool fromClick = true)
        {
            // On automatic reveals a random bust or collect face (Range excludes 2) is placed 0.5
            // behind so something shows once the center falls away.
            if (!fromClick)
            {
                int randomIndex = UnityEngine.Random.Range(0, 2);
                GameObject dummyResultCard = GameObjectUtils.AddAndPosition(this.resultCardPrefabs[randomIndex],gameObject);
                dummyResultCard.transform.Translate(new Vector3(0.0f, 0.0f, 0.5f));
            }

            // build an fiddle with the card's depth so it is above the others
            cardCenter.transform.Translate(new Vector3(0, 0, -2));

            // fall either towards the left or right
            bool fallFromLeft = UnityEngine.Random.value < 0.5 ? true : false;
            // Reparenting the center to a pivot at a lower corner makes the rotation swing the
            // card about that corner instead of its middle.
            GameObject tempCardCenterParent = new GameObject("MelribexPickBonusCardParent");
            PositionOnParent(tempCardCenterParent, fallFromLeft ? cardLowerLeft : cardLowerRight);
            cardCenter.transform.parent = tempCardCenterParent.transform;

            // Total turn is 120..214 degrees in steps of 5..9 per frame; the last step can
            // overshoot, so the final angle may exceed the drawn total by a few degrees.
            int rotationRemaining = UnityEngine.Random.Range(120, 215);
            int rotationIncrement = UnityEngine.Random.Range(5, 10);
            // Negative z rotation from the left corner and positive from the right makes the card
            // tip away from the pivot.
            rotationIncrement = fallFromLeft ? -rotationIncrement : rotationIncrement;
            while (rotationRemaining > 0)
            {
                tempCardCenterParent.transform.Rotate(new Vector3(0, 0, rotationIncrement));
                rotationRemaining -= Math.Abs(rotationIncrement);
                yield return null;
            }

            // The Rigidbody is optional; without one the card stays where the rotation left it
            // until KillCard destroys it.
            Rigidbody rb = cardCenter.GetComponent<Rigidbody>();
            if (null != rb)
            {
                rb.isKinematic = false;
                rb.AddForce(Vector3.down * 20);
            }
            // This is a little weird - the card gravity would stick it to the top canvas. So, after a reasonable wait we should destroy the card.
            StartCoroutine(KillCard());
        }

        // Cleansup object. It will already be on top or at a very low plane depth, so further cleanup is unnecessary.
        protected override IEnumerator KillCard()
        {
            // Only the center is destroyed after 2.5 seconds; the temporary pivot object created
            // in RevealCard is left in the scene.
            yield return new WaitForSeconds(2.5f);
            UnityEngine.Object.Destroy(cardCenter);
        }
    }
}
