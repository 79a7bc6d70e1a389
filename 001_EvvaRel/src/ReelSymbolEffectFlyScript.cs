/*
 * Flies a spawned doober along a randomized cubic Bezier curve from its reel symbol to the
 * accumulator, swelling and shrinking its scale on the way. InitParams caches the sprite object,
 * sets the start position and starts MoveToPosition. When the doober arrives, the coroutine adds
 * one to the quest accumulator and spawns a burst. It then hides the sprite and destroys both the
 * burst and the doober three seconds later.
 */
using UnityEngine;
using System.Collections;

public class ReelSymbolEffectFlyScript : DooberFlyScript
{
	/// <summary>
	/// Seconds waited after the sprite is shown and before the flight starts.
	/// </summary>
	public float startDelay = 0.25f;
    /// <summary>
    /// Flight duration in seconds, passed to MoveToPosition as its time argument.
    /// </summary>
    public float flyTimes = 0.15f;

    public override void InitParams(Vector3 pos, Vector3 dest, Vector3 offset, GameObject meterBurstPrefab, Popsicle popsicle = null)
    {
        if (popsicle != null)
        {
            CurrentPopsicle = popsicle;
            CurrentPopsicle.waitForSpin = true;
        }
        
        animatedSprite = this.gameObject.GetComponentInChildren<tk2dAnimatedSprite>();
        Sprite = this.gameObject.GetComponentInChildren<tk2dSprite>();
        // The animated sprite takes precedence over the plain sprite as the object that is shown
        // and hidden around the flight.
        if (animatedSprite != null) 
        {
            SpriteObj = animatedSprite.gameObject;
        } 
        else if (Sprite != null) 
        {
            SpriteObj = Sprite.gameObject;
        }
        // With the controller's offset of Vector3.left * 60, the start is pos moved 59 units left;
        // for example, x 100 becomes x 41.
        transform.position = pos + offset + Vector3.right;
        MeterBurstPrefab = meterBurstPrefab;

        Destination = dest;
        StartCoroutine(MoveToPosition(this.gameObject, Destination, flyTimes, meterBurstPrefab));
	}

    public override IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab)
    {
        float elapsedTime = 0;
        Vector3 startingPos = transform.position;
        Vector3 startingScale = transform.localScale;
        Vector3 controlScale = transform.localScale * 1.5f;
        // The destination keeps the doober's own z, so only x and y change along the curve.
        newPosition = new Vector3(newPosition.x, newPosition.y, target.transform.position.z);
        bool animationPlayed = false;

        // The first control point lies 20 to 40 percent along the straight path and is shifted
        // vertically by a random amount between -300 and 300. The second lies 60 to 85 percent
        // along and is shifted up to 300 on the same side, so the arc bends one way.
        float randomRange = UnityEngine.Random.Range(-300, 300);
        bool up = false;
        if(randomRange > 0) { up = true; }
        Vector3 bezierPtOne = Vector3.Lerp(startingPos, newPosition, UnityEngine.Random.Range(200, 400) / 1000f);
        bezierPtOne.y += randomRange;
        Vector3 bezierPtTwo = Vector3.Lerp(startingPos, newPosition, UnityEngine.Random.Range(600, 850) / 1000f);
        bezierPtTwo.y = up? bezierPtTwo.y + UnityEngine.Random.Range(0, 300) : bezierPtTwo.y + UnityEngine.Random.Range(-300, 0);

        if (SpriteObj != null)
        {
            SpriteObj.SetActive(true);
        }

		if(animatedSprite != null)
		{
			animatedSprite.Play();
			animationPlayed = true;
			yield return new WaitForSeconds(.0f);
		}

		// The flight starts after startDelay, plus one extra yield when an animated sprite was
		// started.
		yield return new WaitForSeconds (startDelay);

        bool complete = false;
        while (complete == false)
        {
			// animationPlayed is set whenever animatedSprite exists, so this branch runs on every
			// pass of the loop.
			if(animatedSprite == null || animationPlayed == true)
			{
	            target.transform.position = BezierCurve.Bezier3(startingPos, bezierPtOne, bezierPtTwo,  newPosition, (elapsedTime / time)); 
	            // t is elapsedTime / time; with flyTimes 0.15, t reaches 0.5 after 0.075 seconds,
	            // where the scale is pulled toward its 1.5x control value.
	            target.transform.localScale = BezierCurve.Bezier2(startingScale, controlScale, startingScale, (elapsedTime / time));

	            // t is checked before elapsedTime grows, so the last frame may overshoot 1; the
	            // snap puts the doober exactly on the destination at its original scale.
	            if (elapsedTime / time >= 1f)
	            {
	                complete = true;
	                target.transform.position = newPosition;
	                target.transform.localScale = startingScale;
	            }

	            elapsedTime += Time.deltaTime;
				yield return new WaitForSeconds (.0f);
        	}
        }
        // Each arriving doober adds exactly one to the quest accumulator, through a coroutine run
        // on the accumulator itself.
        MetaControllers.GetInstance().QuestController.QuestAccumulator.StartCoroutine(MetaControllers.GetInstance().QuestController.QuestAccumulator.Accumulate(1));
		GameObject meterBurst = GameObject.Instantiate(meterBurstPrefab);
        meterBurst.transform.position = target.transform.position;

        if (SpriteObj != null)
        {
            SpriteObj.SetActive(false);
        }
		// Zero scale hides the doober while the burst plays for three seconds, before both objects
		// are destroyed.
		target.transform.localScale = new Vector3 (0f,0f,0f);

        yield return new WaitForSeconds(3.0f);

        GameObject.Destroy(meterBurst);
		GameObject.Destroy(target);
	}
}
