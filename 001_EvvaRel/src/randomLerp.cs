/*
 * Every half second picks a random Y-scale target from 0 to 1 and interpolates toward it from the
 * previous target, using TimeManager's delta time.
 */
using UnityEngine;

public class randomLerp : MonoBehaviour
{
	private float time = .5f;
	private float elapsedTime;
	private float yScale;
	private float previousY;

	private void Start () {
		yScale = Random.Range (0f, 1f);
	}
	
	private void Update()
	{
		if(elapsedTime < time)
		{
			float a = Mathf.Lerp(previousY, yScale, elapsedTime / time);
			transform.localScale = new Vector3(1f, a, 1f);
		}
		else
		{
			elapsedTime = 0f;
			previousY = yScale;
			yScale = Random.Range(0f, 1f);
		}
		
		elapsedTime += TimeManager.GetInstance().DeltaTime;
	}
}
