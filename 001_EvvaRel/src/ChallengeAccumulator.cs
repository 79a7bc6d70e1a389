/*
 * Drives a three-star challenge widget. Awake wraps the bronze, silver and gold star children in
 * StarControllers, Start subscribes to four EventManager challenge events, and OnDestroy removes
 * the same handlers. Initialize stores the current game name, applies the challenge and records
 * two progress baselines: one overall value and one per-goal array. SetChallenge tints the ring
 * and stars active or grey depending on whether any goal targets this game, then fills stars up to
 * the completed count. DisplayChallengeProgress diffs incoming progress against both baselines,
 * replaces them, and animates the active star through a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Network.Models.Challenges;

public class ChallengeAccumulator : MonoBehaviour
{
	/// <summary>
	/// Index 0 is bronze, 1 is silver and 2 is gold; setCurrentStar caps star indices at 2 to
	/// match.
	/// </summary>
	private StarController[] starControllers;
	protected Color InactiveColor = new Color(150 / 255f, 150 / 255f, 150 / 255f, 255 / 255f);
	protected Color ActiveColor = new Color(255 / 255f, 255 / 255f, 255 / 255f, 255 / 255f);
	public float WaitToShowProgress = 0.5f;
	private int activeStar = 0;
	private string curGameName = string.Empty;
	private GameObject availabilityBadge;
	private tk2dSprite ringSprite;
	/// <summary>
	/// Overall progress last seen, on the 0 to 1 scale that determineProgressLevelOfChallenge
	/// returns; DisplayChallengeProgress fills the star by the difference from it.
	/// </summary>
	private decimal previousChallengeProgress;
	/// <summary>
	/// Per-goal baseline from determineProgressLevelOfAnyChallenge; it starts as one zero so the
	/// first comparison has an element to index.
	/// </summary>
	private decimal[] allPreviousChallengeProgress = new decimal[1];
	protected bool isColoredActive;

	public void Awake()
	{
		// Expects children at core/stars named bronzeStar, silverStar and goldStar, plus
		// core/ChallengeUnavailable and a tk2dSprite on core.
		starControllers = new StarController[3];
		//access stars via core > stars
		var starsParent = transform.Find("core").gameObject.transform.Find("stars").gameObject;
		
		starControllers[0] = new StarController(starsParent.transform.Find("bronzeStar").gameObject);
		starControllers[1] = new StarController(starsParent.transform.Find("silverStar").gameObject);
		starControllers[2] = new StarController(starsParent.transform.Find("goldStar").gameObject);
		availabilityBadge = GameObjectUtils.GetChildGameObjectByName(gameObject, "core/ChallengeUnavailable");
		ringSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "core").GetComponent<tk2dSprite>();
	}

	public void Start()
	{
		// Subscribing in Start means the star controllers built in Awake already exist when the
		// first event arrives.
		EventManager.ChallengeProgress += DisplayChallengeProgress;
		EventManager.ChallengeCompleted += ResetChallengeProgress;
		EventManager.NewStripStateSeen += NewStripStateSeen;
		EventManager.NewChallengeSeen += NewChallengeSeen;
	}

	public void OnDestroy()
	{
		EventManager.NewChallengeSeen -= NewChallengeSeen;
		EventManager.ChallengeProgress -= DisplayChallengeProgress;
		EventManager.ChallengeCompleted -= ResetChallengeProgress;
		EventManager.NewStripStateSeen -= NewStripStateSeen;
	}

	public virtual void Initialize(ChallengeProgress challenge, string currentGameName)
	{
		// curGameName must be set before SetChallenge and the baselines are computed, because both
		// match goal ActionIds against it.
		curGameName = currentGameName;
		SetChallenge(challenge);
		previousChallengeProgress = determineProgressLevelOfChallenge(challenge);
		allPreviousChallengeProgress = determineProgressLevelOfAnyChallenge(challenge);
	}

	private void NewStripStateSeen(JourneyStateResponse newState)
	{
		// Only the upper bound is checked; an active index at or past the list count leaves the
		// widget unchanged.
		if(newState.ActiveChallengeId < newState.Challenges.Count)
			SetChallenge(newState.Challenges[newState.ActiveChallengeId]);
	}

	private void NewChallengeSeen(ChallengeProgress newChallenge)
	{
		SetChallenge(newChallenge);
	}

	private void SetAccumulatorActive(bool active, bool showExclamation = false)
	{
		// When active, the badge shows only if showExclamation is set; when inactive, the badge is
		// always shown.
		if(active)
		{
			colorThisActive(true);
			if(availabilityBadge != null)
				availabilityBadge.SetActive(showExclamation);
		}
		else
		{
			colorThisActive(false);
			if(availabilityBadge != null)
				availabilityBadge.SetActive(true);
		}
	}

	private bool isActiveForCurrentGame(ChallengeProgress challenge)
	{
		// True if any goal's ActionId is this game's name or "None"; an empty goal list gives
		// false.
		bool activeForGame = false;

		foreach(GoalProgress goal in challenge.CurrentGoals)
		{
			if(goal.ActionId == curGameName || goal.ActionId == "None")
			{
				activeForGame = true;
			}
		}

		return activeForGame;
	}

	protected virtual void colorThisActive(bool active)
	{
		if(active)
		{
			ringSprite.color = ActiveColor;
			foreach(StarController sc in starControllers)
			{
				sc.SetColor(ActiveColor);
			}
		}
		else
		{
			ringSprite.color = InactiveColor;
			foreach(StarController sc in starControllers)
			{
				sc.SetColor(InactiveColor);
			}
		}
		isColoredActive = active;
	}

	private void setCurrentStar(CurrentStar star, decimal progress)
	{
		// do not let star be larger than number of controllers we have
		star = (CurrentStar)System.Math.Min(2, (int)star);

		// Example: star 1 fills bronze, turns on silver's pinwheel with the given progress, and
		// leaves gold empty. A completed count of 3 or more is capped to gold, with bronze and
		// silver full.
		resetStars();

		// Make all previous stars full
		for(int i = 0; i < (int)star; i++)
		{
			starControllers[i].ShowActiveEffect(false);
			starControllers[i].SetStarProgress(1);
		}

		// show active effect on this star
		starControllers[(int)star].ShowActiveEffect(true);
		// and set progress accordingly
		starControllers[(int)star].SetStarProgress(progress);

		activeStar = (int)star;
	}

	private void resetStars()
	{
		foreach(StarController sc in starControllers)
		{
			sc.ShowActiveEffect(false);
			sc.ResetStarProgress();
		}
	}

	public void DisplayChallengeProgress(ChallengeProgress challenge)
	{
		decimal tempProgress = determineProgressLevelOfChallenge(challenge);
		// This is the absolute difference, so 0.25 to 0.5 and 0.5 to 0.25 both give 0.25; that
		// amount is later added to the active star's fill.
		decimal progressDif = System.Math.Abs(tempProgress - previousChallengeProgress);
		previousChallengeProgress = tempProgress;
		bool progressMade = progressDif != 0m ? true : false;
		decimal[] anyChallengeProgress = determineProgressLevelOfAnyChallenge(challenge);
		bool progressMadeOnAnyChallenge = false;

		// Only indices present in both arrays are compared, and only a rise counts; for example,
		// previous {0.2, 0.5} and new {0.2, 0.6} marks progress on some goal.
		for(int i = 0; i < anyChallengeProgress.Length; i++)
		{
			if(i < allPreviousChallengeProgress.Length && anyChallengeProgress[i] > allPreviousChallengeProgress[i])
				progressMadeOnAnyChallenge = true;
		}

		allPreviousChallengeProgress = anyChallengeProgress;

		// When overall progress is unchanged, a rise on any single goal still flashes the active
		// star without filling it.
		if(!progressMade)
		{
			if(progressMadeOnAnyChallenge)
			{
				StartCoroutine("coShowOtherGoalNonProgress");
			}
			return;
		}

		if(starControllers.Length > activeStar)
		{
			// Coroutines cannot start on an inactive GameObject, so the fill is applied at once,
			// without the flash.
			if(gameObject.activeInHierarchy)
			{
				StartCoroutine("coShowProgress", progressDif);
			}
			else
			{
				starControllers[activeStar].SetStarProgress(progressDif);
			}
		}
		else
		{
			Trace.TraceWarning(string.Concat("Active Star ", activeStar, " is out of bounds"), true);
		}

		int numGoals = challenge.CurrentGoals.Count;

		// Under AND, once this game's own goal reaches 100%, the widget turns active with the
		// badge shown.
		if(challenge.GoalRelationship == "AND")
		{
			for(int i = 0; i < numGoals; i++)
			{
				GoalProgress goal = challenge.CurrentGoals[i];
				if(goal.ActionId == curGameName)
				{
					if(goal.PercentComplete >= 1.0m)
					{
						SetAccumulatorActive(true, true);
					}
				}
			}
		}
	}

	public void SetChallenge(ChallengeProgress challenge)
	{
		if(challenge == null)
			return;
		// Stars are cleared first; if the challenge is not active for this game, they stay empty
		// and grey.
		resetStars();
		bool activeForGame = isActiveForCurrentGame(challenge);

		bool completedGame = false;
		int numGoals = challenge.CurrentGoals.Count;

		// Under AND, a goal for this game at exactly 1.0 makes SetAccumulatorActive show the
		// badge.
		if(challenge.GoalRelationship == "AND")
		{
			for(int i = 0; i < numGoals; i++)
			{
				GoalProgress goal = challenge.CurrentGoals[i];
				if(goal.ActionId == curGameName && goal.PercentComplete == 1.0m)
				{
					completedGame = true;
					activeForGame = true;
				}
			}
		}
		SetAccumulatorActive(activeForGame, completedGame);

		// The baseline is refreshed here so later DisplayChallengeProgress diffs start from this
		// challenge's state.
		if(activeForGame)
		{
			previousChallengeProgress = determineProgressLevelOfChallenge(challenge);
			setCurrentStar((CurrentStar)challenge.CompletedStars, previousChallengeProgress);
		}
	}

	public void DisplayChallengeComplete()
	{
	}

	private IEnumerator coShowProgress(decimal progressMade)
	{
		// The sequence waits WaitToShowProgress (0.5 s by default), flashes the particles, waits
		// 0.85 s, adds the fill, waits 2 s and hides the particles.
		yield return new WaitForSeconds(WaitToShowProgress);

		// Flash star lights
		starControllers[activeStar].FlashStar();

		yield return new WaitForSeconds(0.85f);

		// Animate progress
		starControllers[activeStar].SetStarProgress(progressMade);

		yield return new WaitForSeconds(2f);

		starControllers[activeStar].DeactivateEffect();

		yield break;
	}

	private IEnumerator coShowOtherGoalNonProgress()
	{
		// This is the same flash as coShowProgress but with no fill step; it runs when only a
		// per-goal value rose.
		yield return new WaitForSeconds(WaitToShowProgress);

		// Flash star lights
		starControllers[activeStar].FlashStar();

		yield return new WaitForSeconds(2f);

		starControllers[activeStar].DeactivateEffect();

		yield break;
	}

	private decimal determineProgressLevelOfChallenge(ChallengeProgress challenge)
	{
		// Under AND, returns the mean of all goals, so 0.5 and 1.0 give 0.75. Otherwise, returns
		// the highest goal whose ActionId is this game or "None": 0.3 for this game, 0.6 for None
		// and 0.9 for another game give 0.6.
		decimal totalProgress = 0m;
		if(challenge == null)
		{
			return totalProgress;
		}
		if(challenge.CurrentGoals == null)
		{
			return totalProgress;
		}
		int numGoals = challenge.CurrentGoals.Count;
		for(int j = 0; j < numGoals; j++)
		{
			GoalProgress goal = challenge.CurrentGoals[j];
			if(challenge.GoalRelationship == "AND")
			{
				totalProgress += goal.PercentComplete;
			}
			else
			{
				if(goal.ActionId == curGameName)
				{
					if(totalProgress < goal.PercentComplete)
					{
						totalProgress = goal.PercentComplete;
					}
				}
				else
				if(goal.ActionId == "None")
				{
					if(totalProgress < goal.PercentComplete)
					{
						totalProgress = goal.PercentComplete;
					}
				}
			}
		}
		// This check comes after the loop, so the AND division never divides by zero.
		if(challenge.CurrentGoals.Count == 0)
		{
			return 0m;
		}
		if(challenge.GoalRelationship == "AND")
		{
			totalProgress /= numGoals;
		}
		return totalProgress;
	}

	private decimal[] determineProgressLevelOfAnyChallenge(ChallengeProgress challenge)
	{
		if(challenge.CurrentGoals == null)
		{
			return new decimal[1];
		}
		// Length equals the goal count. Under AND, only element 0 is used and holds the mean,
		// while the rest stay zero. Otherwise each element holds that goal's percent, with
		// negatives left at 0.
		decimal[] goalProgress = new decimal[challenge.CurrentGoals.Count];
		int numGoals = challenge.CurrentGoals.Count;
		for(int j = 0; j < numGoals; j++)
		{
			GoalProgress goal = challenge.CurrentGoals[j];
			if(challenge.GoalRelationship == "AND")
			{
				goalProgress[0] += goal.PercentComplete;
			}
			else
			{
				if(goalProgress[j] < goal.PercentComplete)
				{
					goalProgress[j] = goal.PercentComplete;
				}
			}
		}
		// An empty goal list returns a single zero, matching the field's initial value.
		if(challenge.CurrentGoals.Count == 0)
		{
			return new decimal[1];
		}

		if(challenge.GoalRelationship == "AND")
		{
			goalProgress[0] = goalProgress[0] / numGoals;
		}

		return goalProgress;
	}

	protected virtual void ResetChallengeProgress(ChallengeProgress complete, ChallengeProgress progress)
	{
		// Rebaselines from the progress argument so the next DisplayChallengeProgress measures
		// from it.
		previousChallengeProgress = determineProgressLevelOfChallenge(progress);
		allPreviousChallengeProgress = determineProgressLevelOfAnyChallenge(progress);
	}
}
