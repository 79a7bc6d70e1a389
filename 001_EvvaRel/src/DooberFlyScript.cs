using System.Collections;
using UnityEngine;

/// <summary>
/// A sprite doober. It waits, slides to Destination, spawns a meter burst and destroys itself.
/// </summary>
public class DooberFlyScript : MonoBehaviour
{
	protected tk2dSprite Sprite;

	public Vector3 Destination = Vector3.zero;

	protected Popsicle CurrentPopsicle;
	protected GameObject MeterBurstPrefab;
	protected GameObject SpriteObj;
	protected tk2dAnimatedSprite animatedSprite;
	protected string gameName;

	public virtual void InitParams(Vector3 pos, Vector3 dest, Vector3 offset, GameObject meterBurstPrefab, Popsicle popsicle)
	{
		if (popsicle != null)
		{
			this.CurrentPopsicle = popsicle;
			// This stays true until MoveToPosition reaches its end.
			this.CurrentPopsicle.waitForSpin = true;
		}
		animatedSprite = this.gameObject.GetComponentInChildren<tk2dAnimatedSprite>();
		Sprite = this.gameObject.GetComponentInChildren<tk2dSprite>();

        if (animatedSprite != null)
    	{
            SpriteObj = animatedSprite.gameObject;
        }
    	else if (Sprite != null)
    	{
            SpriteObj = Sprite.gameObject;
        }

		//reposition our dooberFlyScript out of bounds to play the animation and then move on into position
		transform.position = pos + offset + Vector3.right * 120;
		MeterBurstPrefab = meterBurstPrefab;
		Destination = dest;
		StartCoroutine(this.MoveToPosition(this.gameObject, Destination, 0.2f, meterBurstPrefab));
	}

	public virtual IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab)
	{
		float elapsedTime = 0.0f;
		Vector3 startingPos = transform.position;

		// Keeps the target's own z, so only x and y are moved.
		newPosition = new Vector3(newPosition.x, newPosition.y, target.transform.position.z);
		bool animationPlayed = false;

        if (SpriteObj != null)
        {
            SpriteObj.SetActive(true);
        }

		//if we are dealing with a sprite we play the animation for a flip
		if (animatedSprite != null)
		{
			animatedSprite.Play();
			animationPlayed = true;
			// Even a zero wait yields at least one frame.
			yield return new WaitForSeconds(0.0f);
		}

		//after the animation has played we will continue remap to see how in the time needed " time" the object will be able to reach its destination
		yield return new WaitForSeconds(1.1f);

		while (elapsedTime < time)
		{
			//there is no animation were playing or the animation was already s
			if (animatedSprite == null || animationPlayed)
			{
				target.transform.position = Vector3.Lerp(startingPos, newPosition, (elapsedTime / time));
				elapsedTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
		// Snaps to the exact spot, because the last lerp step stops short of it.
		target.transform.position = newPosition;

		if (meterBurstPrefab != null)
		{
			GameObject prefab = Instantiate(meterBurstPrefab);
			prefab.transform.position = target.transform.position;
		}

        if (SpriteObj != null)
        {
            SpriteObj.SetActive(false);
        }

		// Destroy takes effect at the end of the frame, so the popsicle release below still runs.
		Destroy(target);
		
		if ( CurrentPopsicle != null )
		{
			CurrentPopsicle.waitForSpin = false;
		}
	}
}
