/*
 * On each enable, picks one random object from imagesToAnimate and tints its tk2dTextMesh in two
 * steps. After startDelay it lerps the color to targetColor1 over animDuration1. It then waits
 * timeBetweenAnims and lerps to targetColor2 over animDuration2. Disabling stops the coroutines,
 * zeroes the timers and can restore the first start color. Without a text mesh, startColor1 falls
 * back to white.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class tk2dTextMeshColorControl : MonoBehaviour
{
	public GameObject[] imagesToAnimate;
	public float startDelay;

	public Color targetColor1 = Color.white;
	public Color targetColor2 = Color.white;
	public float animDuration1 = 1.0F;
	public float animDuration2 = 1.0F;
	public float timeBetweenAnims;
	public bool resetImageColorAfterwards = true;
	public bool ignorePause = false;

	private Color startColor1;
	private Color startColor2;

	private float accumilatedTime;
	private float deltaTime;

	private float timeRatio;
	private int imageIndex;

	private float timeIncrement;
	private bool disabled = true;

	private tk2dTextMesh mesh;
	
	void OnEnable()
	{
		this.imageIndex = UnityEngine.Random.Range(0, this.imagesToAnimate.Length);
		var image = this.imagesToAnimate[imageIndex];
		
		mesh = image.GetComponent<tk2dTextMesh>();
		
		if (mesh != null)
		  {
			this.startColor1 = this.mesh.color;
		  }
		else
		  {
			this.startColor1 = Color.white;
		  }
		
		// disabled starts true, so the first enable and each enable after OnDisable start a fresh
		// sequence.
		if (this.disabled)
		  {
			base.StartCoroutine(this.spawnTimer());
		  }
		
		this.disabled = false;
		
	}
	
	void OnDisable()
	{
		this.disabled = true;
		base.StopAllCoroutines();
		this.accumilatedTime = 0f;
		this.deltaTime = 0f;
		this.timeRatio = 0f;
		this.timeIncrement = 0f;
		
		if (this.resetImageColorAfterwards)
		{
			mesh.color = startColor1;
		}
	}
	
	private IEnumerator spawnTimer()
	{
		while (true)
		{
			this.timeIncrement += TimeManager.GetInstance().DeltaTime;
			
			if (this.timeIncrement >= this.startDelay)
			{
				// The leftover time is kept, but meshColorChange zeroes timeIncrement next.
				this.timeIncrement -= this.startDelay;
				break;
			}
			yield return null;
		}
		yield return base.StartCoroutine(this.meshColorChange(this.animDuration1, this.mesh, this.startColor1, this.targetColor1));
		// The second step starts from the color reached, which is targetColor1 after the snap.
		this.startColor2 = this.mesh.color;
		// This wait uses scaled time even with ignorePause set.
		yield return new WaitForSeconds(this.timeBetweenAnims);
		yield return base.StartCoroutine(this.meshColorChange(this.animDuration2, this.mesh, this.startColor2, this.targetColor2));
	}
	
	private IEnumerator meshColorChange(float animDuration, tk2dTextMesh mesh, Color startColor, Color targetColor)
	{
		this.timeIncrement = 0f;

		this.accumilatedTime = 0f;

		// Runs at least once. The loop ends on accumulated frame time and then snaps to the
		// target.
		do
		{
			// The delta is read first but added only after the lerp, so the ratio still lags one
			// frame like the sibling controllers.
			if (this.ignorePause)
			{
				this.deltaTime = TimeManager.GetInstance().DeltaTime;
			}
			else
			{
				this.deltaTime = Time.deltaTime;
			}

			// Example: duration 1 and 0.25 s frames give ratios 0, 0.25, 0.5 and 0.75. The
			// accumulated time then reaches 1.0, which still passes the check, so a fifth frame
			// shows ratio 1. After that the time reaches 1.25 and the loop ends.
			this.timeRatio = this.accumilatedTime / animDuration;
			mesh.color = Color.Lerp(startColor, targetColor, this.timeRatio);
			this.accumilatedTime += this.deltaTime;

			yield return null;

		} while (this.accumilatedTime <= animDuration);

		mesh.color = targetColor;
	}
}
