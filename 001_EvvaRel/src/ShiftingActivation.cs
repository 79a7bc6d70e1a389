/*
 * Switches each listed object on and off for random lengths of time. spawnTimer deactivates the
 * objects one per frame, waits a random start delay, starts one startShifting coroutine per object
 * (again one per frame), then ends. Each startShifting waits a gap of 1/frequency seconds, runs
 * one on or off phase of random length, draws a new frequency and repeats. It does this forever
 * when loop is set, otherwise until systemDuration runs out. OnDisable stops every coroutine and
 * leaves the objects as they are.
 */
using UnityEngine;
using System.Collections;

public class ShiftingActivation : MonoBehaviour 
{
	public float systemDuration = 5f;
	public GameObject[] turnTheseObjectsOnAndOff;
	public bool loop = true;
	public float frequency = 1f;
	public float frequencyVariation = 0f;
	public bool frequencyVariationAmountAlwaysPositive = false;
	public float minStartDelay = 1f;
	public float maxStartDelay = 2f;
	
	public float minOnDuration = 1f;
	public float maxOnDuration = 2f;
	
	public float minOffDuration = 1f;
	public float maxOffDuration = 2f;
	
	private int numberOfObjects;
	
	void OnEnable()
	{
		numberOfObjects		= turnTheseObjectsOnAndOff.Length;

		StartCoroutine(spawnTimer());
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// The yields spread deactivation, and later the coroutine starts, over successive frames, so
	/// objects begin their cycles one frame apart.
	/// </summary>
	private IEnumerator spawnTimer()
	{	
		for(int i = 0; i < numberOfObjects; ++i)
		{
			turnTheseObjectsOnAndOff[i].gameObject.SetActive(false);
			yield return null;
		}
		
		float spawnDelay = Random.Range(minStartDelay, maxStartDelay);
		float spawnTimer = 0;

		while(true)
		{
			spawnTimer += TimeManager.GetInstance().DeltaTime;

			if(spawnTimer >= spawnDelay)
			{
				for(int i = 0; i < numberOfObjects; ++i)
				{
					StartCoroutine(startShifting(turnTheseObjectsOnAndOff[i].gameObject));
					yield return null;
				}
				spawnTimer -= spawnDelay;
				break;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// active tracks the object's current state; because it starts false, the first phase switches
	/// the object on.
	/// </summary>
	private IEnumerator startShifting(GameObject thing)
	{
		bool active = false;
		
		float tempFrequency = frequency;
		
		if(loop)
		{
			bool frequencyCached = false;
			float thingDuration = 0;
			float shiftingTimer = 0;
			float cachedRate = tempFrequency;
			
			while(true)
			{
				if(!frequencyCached)
				{
					tempFrequency = frequency;
					
					// With frequency 2 and variation 0.5 the frequency falls between 1.5 and 2.5,
					// making the gap 0.4 to about 0.67 s; the always-positive flag narrows this to
					// 0.4 to 0.5 s.
					if(frequencyVariation > 0)
					{
						float randFrequencyValue = Random.Range(-frequencyVariation, frequencyVariation);
						
						if(frequencyVariationAmountAlwaysPositive)
							randFrequencyValue = Mathf.Abs(randFrequencyValue);
						
						tempFrequency = tempFrequency + randFrequencyValue;
					}
					
					// Abs keeps the gap non-negative; a frequency of 0 leaves cachedRate at 0, so
					// the gap ends on the first frame.
					tempFrequency = Mathf.Abs(tempFrequency);
					
					if(tempFrequency > 0)
						cachedRate = 1/tempFrequency;
					else
						cachedRate = tempFrequency;
					
					frequencyCached = true;
				}
				
				shiftingTimer += TimeManager.GetInstance().DeltaTime;
				
				// The timer is reset rather than reduced, and the loop breaks after one phase, so
				// each gap yields exactly one phase however long the frame was.
				while(shiftingTimer >= cachedRate)
				{
					shiftingTimer = 0;
					float thingTimer = 0;
					
					if(active)
					{
						thingDuration = Random.Range(minOffDuration, maxOffDuration);
						
						thing.SetActive(false);
						
						while(true)
						{
							thingTimer += TimeManager.GetInstance().DeltaTime;
							
							if(thingTimer >= thingDuration)
							{
								active = false;	
								break;
							}
							yield return null;
						}
					}
					else
					{
						thingDuration = Random.Range(minOnDuration, maxOnDuration);

						thing.SetActive(true);
					
						while(true)
						{
							thingTimer += TimeManager.GetInstance().DeltaTime;

							if(thingTimer >= thingDuration)
							{
								active = true;	
								break;
							}
							yield return null;
						}
					}
					// Forces a fresh random frequency before the next gap.
					frequencyCached = false;
					break;
				}
				yield return null;
			}
		}
		else
		{
			float systemTimer = 0;
			
			bool frequencyCached = false;
			float thingDuration = 0;
			float shiftingTimer = 0;
			float cachedRate = tempFrequency;
			
			// systemTimer advances only in this outer loop, so time spent inside an on or off
			// phase does not count toward systemDuration; when it runs out the object keeps its
			// last state.
			while(systemTimer < systemDuration)
			{
				if(!frequencyCached)
				{
					tempFrequency = frequency;
					
					if(frequencyVariation > 0)
					{
						float randFrequencyValue = Random.Range(-frequencyVariation, frequencyVariation);
						
						if(frequencyVariationAmountAlwaysPositive)
							randFrequencyValue = Mathf.Abs(randFrequencyValue);
						
						tempFrequency = tempFrequency + randFrequencyValue;
					}
					
					tempFrequency = Mathf.Abs(tempFrequency);
					
					if(tempFrequency > 0)
						cachedRate = 1/tempFrequency;
					else
						cachedRate = tempFrequency;
					
					frequencyCached = true;
				}
				
				systemTimer += TimeManager.GetInstance().DeltaTime;
				shiftingTimer += TimeManager.GetInstance().DeltaTime;
				
				while(shiftingTimer >= cachedRate)
				{
					shiftingTimer = 0;
					float thingTimer = 0;
					
					if(active)
					{
						thingDuration = Random.Range(minOffDuration, maxOffDuration);
						
						thing.SetActive(false);
						
						while(true)
						{
							thingTimer += TimeManager.GetInstance().DeltaTime;
							
							if(thingTimer >= thingDuration)
							{
								active = false;
								break;
							}
							yield return null;
						}
					}
					else
					{
						thingDuration = Random.Range(minOnDuration, maxOnDuration);
						
						thing.SetActive(true);
					
						while(true)
						{
							thingTimer += TimeManager.GetInstance().DeltaTime;
						
							if(thingTimer >= thingDuration)
							{
								active = true;
								break;
							}
							yield return null;
						}
					}
					frequencyCached = false;
					break;
				}
				yield return null;
			}
		}
	}
}
