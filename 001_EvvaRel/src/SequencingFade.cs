/*
 * Runs a chase effect over an array of sprites. At a fixed step rate it picks one or two indices
 * according to the chosen pattern, fades each picked SpriteRenderer up to activeColor, then fades
 * it back down to a transparent copy of that color. OnEnable binds the pattern and ease enums to
 * delegates, precomputes the timing and starts sequencingTimer. sequencingTimer hides every
 * sprite, waits startDelay, calls the setup delegate once, then calls the update delegate once per
 * elapsed step. The pattern methods only move nextObjectNumOne and nextObjectNumTwo and call
 * SequenceObjects, which starts a separate FadeColor coroutine for each pick, so fades overlap
 * whenever a fade lasts longer than a step.
 */
using UnityEngine;
using System.Collections;
using System;

public class SequencingFade : MonoBehaviour 
{
	// Sequencing's for enabling objects
	public GameObject[] sequenceTheseObjects;
	/// <summary>
	/// Added to each pattern's start index; sequencingTimer resets it to 0 before setup when it is
	/// not below the array length.
	/// </summary>
	public int startingObjectOffset = 0;
	public SequencePattern pattern = SequencePattern.Pursuit;
	/// <summary>
	/// Steps per second; OnEnable stores its inverse in cachedRate, so 30 gives one step about
	/// every 0.033 s.
	/// </summary>
	public float sequenceRate = 30;
	public float startDelay = 0f;
	public Color activeColor = Color.white;
	public float fadeInTime = 0.1f;
	public float fadeOutTime = 0.4f;
	public EaseType colorEaseType;

	/// <summary>
	/// Seconds per step; timeIncrement holds elapsed time not yet spent on steps.
	/// </summary>
	private float cachedRate = 1;
	private float timeIncrement = 0;
	
	/// <summary>
	/// Set to the enum ordinal plus one in OnEnable; SequenceObjects reads it to decide whether one
	/// or two sprites are lit per step.
	/// </summary>
	private int patternNum = -1;
	private int numberOfObjects = -1;
	
	/// <summary>
	/// Indices last recorded by SequenceObjects; the random patterns skip any step whose picks
	/// match one of them.
	/// </summary>
	private int currentObjectNumOne = -1;
	private int currentObjectNumTwo = -1;
	
	private int nextObjectNumOne = -1;
	private int nextObjectNumTwo = -1;
	
	/// <summary>
	/// Sprites most recently handed to FadeColor; SequenceObjects checks the first two for null to
	/// tell the first step from later ones.
	/// </summary>
	private GameObject currentActiveObjectOne = null;
	private GameObject currentActiveObjectTwo = null;
	private GameObject currentActiveObjectThree = null;
	private GameObject currentActiveObjectFour = null;
	private Color inactiveColor = Color.white;
	
	/// <summary>
	/// numHolderTwo is twice a quarter of the array length and sets CrissCross's second start
	/// index.
	/// </summary>
	private int numHolderOne = -1;
	private int numHolderTwo = -1;

	private Func<float,float> colorEaseFunc;

	/// <summary>
	/// OnEnable maps each value to a setup delegate, an update delegate and a patternNum equal to
	/// its ordinal plus one.
	/// </summary>
	public enum SequencePattern
	{
		Linear, 
		ReverseLinear,
		Pursuit,
		ReversePursuit,
		CrissCross,
		RandomOne,
		RandomTwo,
		PingPong,
	}

	/// <summary>
	/// Every curve maps progress 0 to 0 and 1 to 1, within float rounding for the trigonometric
	/// ones.
	/// </summary>
	public enum EaseType
	{
		EaseLinear,
		EaseExponential,
		EaseIn,
		EaseOut,
		EaseInOut,
		EaseInOutSmoother
	}

	/// <summary>
	/// The delegates and counts must be set before StartCoroutine, because a coroutine runs
	/// synchronously up to its first yield and sequencingTimer reads numberOfObjects and
	/// inactiveColor before then.
	/// </summary>
	void OnEnable()
	{
		switch(pattern)
		{
			case SequencePattern.Linear:
				patternNum = 1;
				patternSetupFunc = LinearSetup;
				patternUpdateFunc = LinearUpdate;
				break;
			case SequencePattern.ReverseLinear:
				patternNum = 2;
				patternSetupFunc = ReverseLinearSetup;
				patternUpdateFunc = ReverseLinearUpdate;
				break;
			case SequencePattern.Pursuit:
				patternNum = 3;
				patternSetupFunc = PursuitSetup;
				patternUpdateFunc = PursuitUpdate;
				break;
			case SequencePattern.ReversePursuit:
				patternNum = 4;
				patternSetupFunc = ReversePursuitSetup;
				patternUpdateFunc = ReversePursuitUpdate;
				break;
			case SequencePattern.CrissCross:
				patternNum = 5;
				patternSetupFunc = CrissCrossSetup;
				patternUpdateFunc = CrissCrossUpdate;
				break;
			case SequencePattern.RandomOne:
				patternNum = 6;
				patternSetupFunc = RandomOneSetup;
				patternUpdateFunc = RandomOneUpdate;
				break;
			case SequencePattern.RandomTwo:
				patternNum = 7;
				patternSetupFunc = RandomTwoSetup;
				patternUpdateFunc = RandomTwoUpdate;
				break;
			case SequencePattern.PingPong:
				patternNum = 8;
				patternSetupFunc = PingPongSetup;
				patternUpdateFunc = PingPongUpdate;
				break;
		}

		switch(colorEaseType)
		{
			case EaseType.EaseLinear:
				colorEaseFunc = EaseLinear;
				break;
			case EaseType.EaseExponential:
				colorEaseFunc = EaseExponential;
				break;
			case EaseType.EaseIn:
				colorEaseFunc = EaseIn;
				break;
			case EaseType.EaseOut:
				colorEaseFunc = EaseOut;
				break;
			case EaseType.EaseInOut:
				colorEaseFunc = EaseInOut;
				break;
			case EaseType.EaseInOutSmoother:
				colorEaseFunc = EaseInOutSmoother;
				break;
		}
		
		timeIncrement = 0;
		cachedRate = 1/sequenceRate;

		numberOfObjects = sequenceTheseObjects.Length;
		
		// numberOfObjects / 4 is integer division, so the rounding only converts the type: 10
		// objects give 2 here and 4 in numHolderTwo.
		numHolderOne = Mathf.RoundToInt(numberOfObjects / 4);
		numHolderTwo = numHolderOne + numHolderOne;
		
		// The same color with zero alpha, used as both the hidden state and the fade-out target.
		inactiveColor = new Color(activeColor.r, activeColor.g, activeColor.b, 0f);
		
		StartCoroutine(sequencingTimer());
	}
	
	/// <summary>
	/// Stopping the coroutines freezes any fades partway, so every sprite is set back to full
	/// activeColor; clearing the references makes the next enable's first SequenceObjects call take
	/// its null branch again.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
		
		foreach(GameObject obj in sequenceTheseObjects)
		{
			obj.GetComponent<SpriteRenderer>().color = activeColor;
		}
		
		if(currentActiveObjectOne)
			currentActiveObjectOne = null;
		if(currentActiveObjectTwo)
			currentActiveObjectTwo = null;
		if(currentActiveObjectThree)
			currentActiveObjectThree = null;
		if(currentActiveObjectFour)
			currentActiveObjectFour = null;
	}
	
	#region Pattern Setups
	
	private Action patternUpdateFunc;
	private Action patternSetupFunc;
	
	private void LinearSetup()
	{
		nextObjectNumOne = 0 + startingObjectOffset;
		nextObjectNumTwo = 1 + startingObjectOffset;

		SequenceObjects();
	}

	/// <summary>
	/// Advances and wraps with modulo: with 5 objects, index 4 becomes 5 % 5 = 0.
	/// </summary>
	private void LinearUpdate()
	{
		++nextObjectNumOne;
		++nextObjectNumTwo;
		
		nextObjectNumOne %= numberOfObjects;
		nextObjectNumTwo %= numberOfObjects;

		SequenceObjects();
	}

	/// <summary>
	/// With 5 objects and offset 2 the starts are (5 - 1 + 2) % 5 = 1 and (5 - 2 + 2) % 5 = 0.
	/// </summary>
	private void ReverseLinearSetup()
	{
		// The starting index is wrapped by the offset here; the update wraps only at zero.
		nextObjectNumOne = (numberOfObjects -1 + startingObjectOffset) % numberOfObjects;
		nextObjectNumTwo = (numberOfObjects -2 + startingObjectOffset) % numberOfObjects;

		SequenceObjects();
	}
	
	/// <summary>
	/// An index at 0 is raised to the count before the decrement, so with 5 objects it moves from 0
	/// to 4 instead of -1.
	/// </summary>
	private void ReverseLinearUpdate()
	{
		if(nextObjectNumOne == 0)
			nextObjectNumOne = numberOfObjects;
		if(nextObjectNumTwo == 0)
			nextObjectNumTwo = numberOfObjects;
		
		--nextObjectNumOne;
		--nextObjectNumTwo;
		
		SequenceObjects();
	}

	/// <summary>
	/// The second sprite starts half the array ahead (7 objects give 7 / 2 = 3), and both indices
	/// advance together, so the gap stays fixed.
	/// </summary>
	public void PursuitSetup()
	{
		nextObjectNumOne = 0 + startingObjectOffset;
		nextObjectNumTwo = (Mathf.RoundToInt(numberOfObjects / 2) + startingObjectOffset) % numberOfObjects;

		SequenceObjects();
	}
	
	public void PursuitUpdate()
	{
		++nextObjectNumOne;
		++nextObjectNumTwo;			
		
		nextObjectNumOne %= numberOfObjects;
		nextObjectNumTwo %= numberOfObjects;

		SequenceObjects();
	}

	/// <summary>
	/// Keeps Pursuit's half-array gap, but the first index starts at the last sprite and both step
	/// downward, wrapping at zero as ReverseLinear does.
	/// </summary>
	public void ReversePursuitSetup()
	{
		nextObjectNumOne = (numberOfObjects -1 + startingObjectOffset) % numberOfObjects;
		nextObjectNumTwo = (Mathf.RoundToInt(numberOfObjects / 2) + startingObjectOffset) % numberOfObjects;

		SequenceObjects();
	}
	
	public void ReversePursuitUpdate()
	{
		if(nextObjectNumOne == 0)
			nextObjectNumOne += numberOfObjects;
		if(nextObjectNumTwo == 0)
			nextObjectNumTwo += numberOfObjects;
		
		--nextObjectNumOne;
		--nextObjectNumTwo;
		
		SequenceObjects();
	}

	/// <summary>
	/// The first index climbs from the offset while the second descends from numHolderTwo, so the
	/// two lit sprites move in opposite directions and pass each other.
	/// </summary>
	private void CrissCrossSetup()
	{
		nextObjectNumOne = 0 + startingObjectOffset;
		nextObjectNumTwo = (numHolderTwo + startingObjectOffset) % numberOfObjects;

		SequenceObjects();
	}
	
	/// <summary>
	/// Wraps the rising index from the last slot to -1 and the falling one from 0 to the count, so
	/// the increment and decrement below land on 0 and on the last index.
	/// </summary>
	private void CrissCrossUpdate()
	{	
		if(nextObjectNumOne == numberOfObjects - 1)
			nextObjectNumOne -= numberOfObjects;
		
		if(nextObjectNumTwo == 0)
			nextObjectNumTwo += numberOfObjects;
		
		++nextObjectNumOne;
		--nextObjectNumTwo;

		SequenceObjects();
	}
	
	/// <summary>
	/// Nothing to place: the random patterns make their first pick on the first update step.
	/// </summary>
	private void RandomOneSetup()
	{
	
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so picks fall from 0 to count minus
	/// one. A step whose pick collides with a current index is skipped rather than retried, and
	/// pattern 6 shows only the first pick.
	/// </summary>
	private void RandomOneUpdate()
	{
		nextObjectNumOne = UnityEngine.Random.Range(0, numberOfObjects);
		nextObjectNumTwo = UnityEngine.Random.Range(0, numberOfObjects);
		
		if(nextObjectNumOne != currentObjectNumOne
			&& nextObjectNumOne != currentObjectNumTwo
			&& nextObjectNumTwo != currentObjectNumOne
			&& nextObjectNumTwo != currentObjectNumTwo)
		{
			SequenceObjects();
		}
	}
	
	private void RandomTwoSetup()
	{
	
	}
	
	/// <summary>
	/// Same pick-and-reject as RandomOneUpdate, but pattern 7 lights both picks.
	/// </summary>
	private void RandomTwoUpdate()
	{
		nextObjectNumOne = UnityEngine.Random.Range(0, numberOfObjects);
		nextObjectNumTwo = UnityEngine.Random.Range(0, numberOfObjects);
		
		if(nextObjectNumOne != currentObjectNumOne
			&& nextObjectNumOne != currentObjectNumTwo
			&& nextObjectNumTwo != currentObjectNumOne
			&& nextObjectNumTwo != currentObjectNumTwo)
		{
			SequenceObjects();
		}
	}
	
	private int pingpongDelta = 1;
	
	private void PingPongSetup()
	{
		nextObjectNumOne = 0 + startingObjectOffset;
		
		SequenceObjects();
	}
	
	/// <summary>
	/// Turns at each end before stepping: with 4 objects the index runs 0, 1, 2, 3, 2, 1, 0, 1.
	/// </summary>
	private void PingPongUpdate()
	{
		if(nextObjectNumOne == numberOfObjects - 1)
			pingpongDelta = -1;
		else if(nextObjectNumOne == 0)
			pingpongDelta = 1;
		
		nextObjectNumOne += pingpongDelta;
		
		SequenceObjects();
	}
	
	#endregion
	
	/// <summary>
	/// The offset reset runs before the setup delegate reads it, so every start index stays inside
	/// the array.
	/// </summary>
	private IEnumerator sequencingTimer()
	{
		// Warnings
		if(startingObjectOffset >= numberOfObjects)
		{
			startingObjectOffset = 0;
		}
		
		if(numberOfObjects < 1)
		{
			Debug.Log("WARNING: There are no objects in the 'Sequence these objects' array.");
			StopAllCoroutines();
		}
		
		// Setup the effects.
		foreach(var obj in sequenceTheseObjects)
			obj.GetComponent<SpriteRenderer>().color = inactiveColor;
		
		yield return TimeManager.GetInstance().WaitForSecondsRealTime(startDelay);
		
		// Setup already lights the first sprites, before any step interval has elapsed.
		patternSetupFunc();

		while(true)
		{
			timeIncrement += TimeManager.GetInstance().DeltaTime;
			
			// Runs one pattern step per whole interval and keeps the remainder, so a long frame
			// catches up: at 30 steps per second a 0.1 s frame runs about three steps.
			while(timeIncrement >= cachedRate)
			{
				patternUpdateFunc();
				
				timeIncrement -=cachedRate;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Patterns 1, 2, 6 and 8 light only index one; 3, 4, 5 and 7 also light index two. Earlier
	/// sprites are not touched here, since each fades out on its own FadeColor run. Current indices
	/// are recorded only when a reference was already set.
	/// </summary>
	private void SequenceObjects()
	{
		if(patternNum == 1
			|| patternNum == 2
			|| patternNum == 6
			|| patternNum == 8)
		{
			if(currentActiveObjectOne != null)
			{
				currentActiveObjectOne = sequenceTheseObjects[nextObjectNumOne].gameObject;
				StartCoroutine(FadeColor(currentActiveObjectOne));
				currentObjectNumOne = nextObjectNumOne;
			}
			else
			{
				currentActiveObjectOne = sequenceTheseObjects[nextObjectNumOne].gameObject;
				StartCoroutine(FadeColor(currentActiveObjectOne));
			}
		}
		else if(patternNum == 3
			|| patternNum == 4 
			|| patternNum == 5
			|| patternNum == 7)
		{
			if(currentActiveObjectOne != null)
			{
				currentActiveObjectOne = sequenceTheseObjects[nextObjectNumOne].gameObject;
				StartCoroutine(FadeColor(currentActiveObjectOne));
				currentObjectNumOne = nextObjectNumOne;
			}
			else
			{
				currentActiveObjectOne = sequenceTheseObjects[nextObjectNumOne].gameObject;
				StartCoroutine(FadeColor(currentActiveObjectOne));
			}
			
			if(currentActiveObjectTwo != null)
			{
				currentActiveObjectTwo = sequenceTheseObjects[nextObjectNumTwo].gameObject;
				StartCoroutine(FadeColor(currentActiveObjectTwo));
				currentObjectNumTwo = nextObjectNumTwo;
			}
			else
			{
				currentActiveObjectTwo = sequenceTheseObjects[nextObjectNumTwo].gameObject;
				StartCoroutine(FadeColor(currentActiveObjectTwo));
			}
		}
	}
	
	/// <summary>
	/// Fades the sprite from whatever color it has to activeColor over fadeInTime, then from
	/// activeColor to inactiveColor over fadeOutTime, easing t with colorEaseFunc. A sprite picked
	/// again mid-fade gets a second run writing to the same renderer.
	/// </summary>
	private IEnumerator FadeColor(GameObject go)
	{
		var sprite = go.GetComponent<SpriteRenderer>();
		Color startColor = sprite.color;
		Color currentColor = sprite.color;

		float duration = fadeInTime;
		float elapsedTime = 0.0f;
		
		var finalColor = activeColor;

		while(elapsedTime < duration)
		{
			// t runs from 0 to just under 1; a zero duration skips the loop, and the assignment
			// after it sets the end color directly.
			float t = elapsedTime/duration;
			t = colorEaseFunc(t);
			ColorExtension.LerpHue(ref currentColor, startColor, finalColor, t);
			sprite.color = currentColor;
			elapsedTime += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}
		
		// The loop stops before t reaches 1, so the exact end color is set here.
		sprite.color = activeColor;
		
		// Fade out.
		duration = fadeOutTime;
		elapsedTime = 0.0f;
		
		finalColor = inactiveColor;
		// The fade-out starts from activeColor rather than from the color read at the start.
		startColor = activeColor;

		while(elapsedTime < duration)
		{
			float t = elapsedTime/duration;
			t = colorEaseFunc(t);
			ColorExtension.LerpHue(ref currentColor, startColor, finalColor, t);
			sprite.color = currentColor;
			elapsedTime += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}
		
		sprite.color = inactiveColor;
	}
	#region ease funcs

	float EaseLinear(float t)
	{
		return t;
	}

	/// <summary>
	/// Squares t, so t = 0.5 gives 0.25.
	/// </summary>
	float EaseExponential(float t)
	{
		return t * t;
	}

	/// <summary>
	/// Slow start: t = 0.5 gives 1 - cos(π/4) ≈ 0.29.
	/// </summary>
	float EaseIn(float t)
	{
		return 1f - Mathf.Cos(t * 3.1415927f * 0.5f);
	}

	/// <summary>
	/// Fast start: t = 0.5 gives sin(π/4) ≈ 0.71.
	/// </summary>
	float EaseOut(float t)
	{
		return Mathf.Sin(t * 3.1415927f * 0.5f);
	}

	/// <summary>
	/// Smoothstep, 3t² - 2t³: t = 0.25 gives about 0.156 and t = 0.5 gives 0.5.
	/// </summary>
	float EaseInOut(float t)
	{
		return t * t * (3f - 2f * t);	
	}

	/// <summary>
	/// Smootherstep, 6t⁵ - 15t⁴ + 10t³, flat at both ends: t = 0.25 gives about 0.104.
	/// </summary>
	float EaseInOutSmoother(float t)
	{
		return t * t * t * (t * (6f * t - 15f) + 10f);
	}
	#endregion ease funcs
}
