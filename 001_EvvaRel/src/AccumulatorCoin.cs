/*
 * Drives a coin fill gauge from one fill fraction, where 0 is empty and 1 is full. Initialize
 * finds the child objects and empties the coin. SetCoinFill applies a fraction to the sprite, the
 * moving effect and the sparkles. The two coroutines step the fill over frames, one by speed and
 * one by duration.
 */
using UnityEngine;
using System.Collections;

public class AccumulatorCoin : MonoBehaviour
{
	/// <summary>
	/// Sprite size at full fill; only the height scales with the fraction.
	/// </summary>
	private const float coinFullHeight = 93.5f;
	private const float coinFullWidth = 88.5f;
	private const float coinFillRate = 0.5f;
	
	GameObject coinFull;
	GameObject fillEffect;
	ParticleSystem fillParticles;
	
	float currentCoinFill;

	public void Initialize()
	{
		coinFull = transform.Find("Coin_filled").gameObject;
		fillEffect = transform.Find("LoyaltyFishBowl_Effect").gameObject;
		
		fillParticles = fillEffect.transform.Find("Sparkles").gameObject.GetComponent<ParticleSystem>();
		
		SetCoinFill(0.0f);
	}
	
	public void SetCoinFill(float newFill)
	{
		tk2dTiledSprite coinFullSprite = null;
		if(coinFull != null && coinFull.GetComponent<tk2dTiledSprite>() != null)
		{
			coinFullSprite = coinFull.GetComponent<tk2dTiledSprite>();
		}
		if(coinFullSprite != null)
		{
			coinFullSprite.dimensions = new Vector2(AccumulatorCoin.coinFullWidth, AccumulatorCoin.coinFullHeight * newFill);
			coinFullSprite.Build();
		}

		if(fillEffect != null)
		{
			// Effect moves up and to the right
			// x from -21 -> 22
			// y from -96 -> 91
			fillEffect.transform.localPosition = new Vector3(-21.0f + 43.0f * newFill, -96.0f + 187.0f * newFill, fillEffect.transform.localPosition.z);
		}
		
		// Sparkle strength peaks mid-fill: about 1.0 at 0.5 and about 0.46 at 0 or 1, so the
		// emission rate runs from about 21 to 45.
		float fillMod = getGaussianPoint(newFill);
		if(fillParticles != null)
		{
			var myEmission = fillParticles.emission;
			myEmission.rate = new ParticleSystem.MinMaxCurve(getGaussianPoint(newFill) * 45.0f);
			
			fillParticles.transform.localScale = new Vector3(fillMod, 1.0f, 1.0f);
		}
		
		if(fillParticles != null)
		{
			// An exact 0 or 1 means empty or full, so the sparkles stop there.
			if(newFill == 0.0f || newFill == 1.0f)
			{
				var myEmissionVar= fillParticles.emission;
				myEmissionVar.enabled = false;
			}
			else
			{
				var myEmissionVar= fillParticles.emission;
				myEmissionVar.enabled = true;
			}
		}
		
		currentCoinFill = newFill;
	}
	
	/// <summary>
	/// Normal density with spread a centred on u; with a = 0.4 and pi taken as 3.14 the peak comes
	/// out near 1.
	/// </summary>
	private float getGaussianPoint(float x, float a = 0.4f, float b = 0.2f, float u = 0.5f)
	{
		float constPart = 1.0f / (a * Mathf.Sqrt(2f * 3.14f));
		float temp = (x - u) / a;
		
		float toReturn = constPart * Mathf.Pow(Mathf.Exp(1.0f), -0.5f * temp * temp);
		return toReturn;
	}
	
	public IEnumerator FillCoinTo(float newFill)
	{
		float fillDiff = Mathf.Abs(newFill - currentCoinFill);
		float startingFill = currentCoinFill;
		
		float currentLerp = 0.0f;
		float fillGrowth = 0.0f;
		while(currentLerp < 1.0f)
		{
			fillGrowth = Mathf.Lerp(startingFill, newFill, currentLerp);
			// Progress advances by 0.5 per second divided by the distance, so a 0.2 change takes
			// 0.4 s and a full 0-to-1 fill takes 2 s.
			currentLerp += (Time.deltaTime * AccumulatorCoin.coinFillRate / fillDiff);
			SetCoinFill(fillGrowth);
			yield return null;
		}
		// The loop's last frame can stop short of the target, so the exact value is set here.
		SetCoinFill(newFill);	
	}
	
	public IEnumerator CoinFillInTime(float newFill, float duration)
	{
		float startTime = Time.time;
		float startingFill = currentCoinFill;
		
		while(Time.time < startTime + duration)
		{
			float normalTime = Mathf.Abs((Time.time-startTime)/duration);
			SetCoinFill(Mathf.Lerp(startingFill, newFill, normalTime));	
			yield return null;
		}
		
		SetCoinFill(newFill);	
	}
	
	public void ToggleParticles(bool isEnabled)
	{
		// Unlike SetCoinFill this has no null check, so Initialize must run first.
		fillParticles.gameObject.SetActive(isEnabled);
	}
}
