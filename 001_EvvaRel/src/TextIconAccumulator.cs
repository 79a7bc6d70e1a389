/*
 * Shows free-spin progress as a row of five count icons next to a filling meter. SetCountIcon
 * builds the icon row and must run before any accumulate or reset call, because it creates
 * countIcons. The accumulate and reset coroutines wait on accumulateAnimRunning, so only one fill
 * animation runs at a time. Opening the bar slides the icon container 370 units right and fades
 * the icons in. Closing it slides the container back and fades them out.
 */
using UnityEngine;
using System.Collections;

public class TextIconAccumulator : BaseAccumulator
{
	/// <summary>
	/// This sets both AccumulationTotal and the size of the icon array.
	/// </summary>
	private const int iconCount = 5;
	
	public GameObject CountIconPrefab;
	
	private GameObject[] countIcons;
	private GameObject  countIconContainer;
	
	public override void Initialize (GameObject accumIconPrefab = null, GameObject meterEffectPrefab = null)
	{
		base.Initialize (accumIconPrefab, meterEffectPrefab);

		// The TIA always has all 5 icons
		AccumulationTotal = iconCount;
	}
	
	public void SetCountIcon(GameObject ctIconPrefab, GameObject ctIconEmptyPrefab, GameObject ctIconSparkleBurstPrefab)
	{
		countIcons = new GameObject[iconCount];
		countIconContainer = GameObjectUtils.AddNewObjectAndPosition(bar);
		countIconContainer.transform.localPosition = new Vector3(-310f, 20f, 0f);
		
		for (int i = 0; i < iconCount; i++)
		{
			countIcons[i] = GameObjectUtils.AddAndPosition(CountIconPrefab, countIconContainer);
			countIcons[i].GetComponent<CountIcon>().Initialize(ctIconPrefab, ctIconEmptyPrefab, ctIconSparkleBurstPrefab);
			// Each icon is shifted i*90 along x, so the five icons sit at 0, 90, 180, 270 and 360
			// within the container.
			countIcons[i].transform.Translate(new Vector3(i * 90, 0f, 0f));
			// The icons start hidden, and fadeIcons shows them when the bar opens.
			countIcons[i].GetComponent<CountIcon>().SetVisible(false);
		}
	}
	
	private IEnumerator fadeIcons(bool fadeIn, float delay = 0f)
	{
		yield return new WaitForSeconds(delay);
		foreach(GameObject countObject in countIcons)
		{
			countObject.GetComponent<CountIcon>().Fade(fadeIn, 0.15f);
		}
	}
	
	public override void SetAccumulation (int accumulation)
	{
		base.SetAccumulation(accumulation);
		// Without animation, this fills the first CurrentAccumulation icons, as left by the base
		// call; for example, 3 fills icons 0 to 2. It does not empty the icons after those.
		for (int i = 0; i < CurrentAccumulation; ++i)
		{
			countIcons[i].GetComponent<CountIcon>().SetIcon(true);
		}
	}
	
	protected override IEnumerator coResetAccumulation()
	{
		while (accumulateAnimRunning)	 // previous accumulation need to be done before new accumulation
		{
			yield return null;
		}
		
		// Both the count and every icon are cleared before the meter is tweened down to 0.
		CurrentAccumulation = 0;
		
		foreach(GameObject countObj in countIcons)
		{
			countObj.GetComponent<CountIcon>().SetIcon(false);
		}
		
		StartCoroutine(meterFillTo(0f));
	}

	public override IEnumerator Accumulate()
	{
		while (accumulateAnimRunning)	 // previous accumulation need to be done before new accumulation
			yield return null;

		// At the cap, which is 5, further calls do nothing and play no animation.
		if (CurrentAccumulation < AccumulationTotal)
		{
			++CurrentAccumulation;
			yield return StartCoroutine(accumulateAnimations(1));
		}
	}

	public IEnumerator AccumulateAll()
	{
		// For example, if CurrentAccumulation is 2, 3 icons are animated; if the row is already
		// full, this is 0 and no animation runs.
		int iconsAccumulated = AccumulationTotal - CurrentAccumulation;
		
		CurrentAccumulation = AccumulationTotal;
			
		if (iconsAccumulated > 0)
		{
			yield return StartCoroutine(accumulateAnimations(iconsAccumulated));
		}
	}
	
	protected override IEnumerator accumulateAnimations(int IconsAccumulated)
	{
		accumulateAnimRunning = true;
		
		StartCoroutine(showBar());
		
		yield return new WaitForSeconds(transitionTime);
		
		// The first unfilled icons are filled in array order until IconsAccumulated reaches zero;
		// icons that are already filled are skipped.
		foreach (GameObject icon in countIcons)
		{
			if (IconsAccumulated > 0)
			{
				if(!icon.GetComponent<CountIcon>().IsFilled)
				{
					icon.GetComponent<CountIcon>().FillIcon();
					IconsAccumulated--;
				}
			}
			else 
			{
				break;
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		
		if (null != meterEffectPrefab)
		{
			// Meter effect
			GameObject meterEffect = GameObjectUtils.AddAndPosition(meterEffectPrefab, meter);
			meterEffect.transform.Translate(new Vector3(-103f, 0f, -100f));			
		}
		
		yield return new WaitForSeconds(0.4f);
		
		// The meter fill is a fraction of the total; for example, 3 of 5 gives 0.6.
		yield return StartCoroutine( meterFillTo(CurrentAccumulation / (float)AccumulationTotal) );
		
		if (!barInTransition)
			yield return StartCoroutine(waitThenCloseBar(0.2f));
		
		// This flag is cleared last, so any coroutine waiting on it resumes only after the bar's
		// closing.
		accumulateAnimRunning = false;
	}

	protected override IEnumerator showBar()
	{
		// The guard keeps a second call from adding another 370 to the container's x while the bar
		// is open or moving.
		if (barIsOpen || barInTransition)
			yield break;
		
		StartCoroutine(fadeIcons(true, 0.2f));
	
		// From the -310 set in SetCountIcon, the first show moves the container to 60 on x.
		GoKitTweenExtensions.localPositionTo(countIconContainer.transform, transitionTime, new Vector3(countIconContainer.transform.localPosition.x + 370f, countIconContainer.transform.localPosition.y, countIconContainer.transform.localPosition.z));
		
		yield return StartCoroutine(Base_BaseAccumulator_showBar());
	}
	
	protected override void hideBar()
	{
		GoKitTweenExtensions.localPositionTo(countIconContainer.transform, transitionTime, new Vector3(countIconContainer.transform.localPosition.x - 370f, countIconContainer.transform.localPosition.y, countIconContainer.transform.localPosition.z));
		StartCoroutine(fadeIcons(false));
		base.hideBar();
	}
}
