/*
 * Pulses the alpha of the renderer material's _TintColor. OnEnable scales the amplitude settings
 * from 0–256 to 0–1, caches the original tint and clears altering. Update then starts alterAlpha
 * whenever altering is false, and each run sets it false again at its end, so runs chain one after
 * another. A run eases alpha from its current value toward the original alpha plus the amplitude,
 * over as many seconds as the varied frequency value, keeping the rgb read at the run's start.
 * OnDisable stops the run and writes the original tint back.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Material))]
public class ShiftingColor : MonoBehaviour 
{
	public bool alphaShift = true;
	public bool colorShift = false;

	[Range(0, 256)]
	public float amplitude = 128;
	[Range(0, 256)]
	public float amplitudeVariation = 0;
	[Range(0, 100)]
	public float frequency = 1;
	[Range(0, 100)]
	public float frequencyVariation = 0;
	public bool amplitudeSwitch = false;
	public bool randomStartColor = false;
	public bool frequencyVariationAmountAlwaysPositive = false;
	
	private float amplitudeCache;
	private float amplitudeVariationCache;
	
	private bool randomStartColorSwitch = false;
	
	private int ampSwitch = -1;
	
	Color originalColor;
	
	private Renderer render;
	
	private bool altering = true;
	
	void OnEnable()
	{
		// 128 becomes 0.5, so a fade aims half the alpha range away from the original.
		amplitudeCache = amplitude/256f;
		amplitudeVariationCache = amplitudeVariation/256f;
		
		if(colorShift && alphaShift)
		{
			render = gameObject.GetComponent<Renderer>();
			originalColor = render.material.GetColor ("_TintColor");
		}
		else if(colorShift || alphaShift)
		{
			if(colorShift)
			{
				render = gameObject.GetComponent<Renderer>();
				originalColor = render.material.GetColor ("_TintColor");
			}
			else if(alphaShift)
			{
				render = gameObject.GetComponent<Renderer>();
				originalColor = render.material.GetColor ("_TintColor");
			}
		}
		else
		{
			Debug.Log("You must choose either 'Color Jitter' and/or 'AlphaJitter'");
		}

		if(randomStartColor)
			randomStartColorSwitch = true;
		else
			randomStartColorSwitch = false;
		
		altering = false;
	}
	
	void OnDisable()
	{
		StopCoroutine("alterAlpha");
		
		render.material.SetColor("_TintColor", originalColor);
	}
	
	void Update()
	{
		// Runs at most once per frame because it sets altering true; starting by name lets the
		// string form of StopCoroutine find the run.
		while(!altering)
		{
			Renderer rend = gameObject.GetComponent<Renderer>();
			StopCoroutine("alterAlpha");
			StartCoroutine("alterAlpha", rend);
			
			altering = true;
		}
	}
	
	public IEnumerator alterAlpha(Renderer rend)
	{
		float tempFrequency = frequency;
		float tempAmplitudeA = amplitudeCache;
		
		// Reading material gives this renderer its own material instance, so the changes do not
		// reach other renderers sharing the asset.
		Material mat = rend.material;
		Color currentColor = mat.GetColor("_TintColor");
		
		// The amplitude, with its variation offset, is added to the original alpha, so each fade
		// aims at an alpha that far from the original.
		float randomTempAmplitudeA = Random.Range(-amplitudeVariationCache, amplitudeVariationCache);
		
		if(frequencyVariation > 0)
		{
			float randFrequencyValue = Random.Range(-frequencyVariation, frequencyVariation);
			
			if(frequencyVariationAmountAlwaysPositive)
				randFrequencyValue = Mathf.Abs(randFrequencyValue);
			
			tempFrequency = tempFrequency + randFrequencyValue;
		}
		
		tempFrequency = Mathf.Abs(tempFrequency);
		
		if(amplitudeVariation > 0)
		{
			tempAmplitudeA += randomTempAmplitudeA;
		}
		
		// Flips the amplitude sign on every run, so the fades alternate below and above the original.
		if(amplitudeSwitch)
		{
			// ampSwitch starts at -1, so the first run aims below the original alpha.
			tempAmplitudeA = tempAmplitudeA * ampSwitch;
			ampSwitch *= -1;
		}
		
		float fromA = currentColor.a;
		
		Color copyColor = originalColor;
		copyColor.a = copyColor.a + tempAmplitudeA;
		
		float toA = (copyColor).a;
		
		float timeElapse = 0;
		
		// With randomStartColor, the first run only jumps straight to the original alpha plus the
		// variation offset and waits one frame; easing begins on the next run.
		if(randomStartColorSwitch)
		{
			Color randColor = originalColor;
			float randTempColorA = randColor.a + randomTempAmplitudeA;
			
			mat.SetColor("_TintColor", new Color(randColor.r, randColor.g, randColor.b, randTempColorA));
			
			randomStartColorSwitch = false;
			yield return null;
		}
		else
		{
			// A duration of 0 skips the loop, and alpha snaps to the target below.
			while(timeElapse < tempFrequency)
			{
				float t = timeElapse / tempFrequency;
				
				// Another way to manually change the smoothing
				t = t * t * (3f - 2f * t);

				float a = Mathf.Lerp(fromA, toA, t);
				
				mat.SetColor("_TintColor", new Color(currentColor.r, currentColor.g, currentColor.b, a));

				timeElapse += TimeManager.GetInstance().DeltaTime;

				yield return null;
			}
			
			// The eased loop stops short of t = 1, so the exact target is set here.
			mat.SetColor("_TintColor", new Color(currentColor.r, currentColor.g, currentColor.b, toA));
		}

		altering = false;
	}
}
