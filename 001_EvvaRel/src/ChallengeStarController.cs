using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network.Models.Challenges;

/**
 * Using the progress info, this implements whether or not the star should be showing and the amount of filled-in
 * part of the stars based on the progress of the challenge.
 */
public class ChallengeStarController : MonoBehaviour {
  /// <summary>
  /// stars, starEffects and starBGs are indexed in parallel, so each needs at least as many entries
  /// as stars, and Reset walks starBGs.Count entries of stars and starEffects.
  /// </summary>
  public List<GameObject> stars;
  public List<GameObject> starEffects;
  public List<GameObject> starBGs;

  /// <summary>
  /// Clears any running pulse and switches every collection effect back on, so SetStarNumber starts
  /// each pass from the same state.
  /// </summary>
  public void Reset() {
    for (int i = 0; i < starBGs.Count; i++) {
      PulseScale scaler = starBGs[i].GetComponent<PulseScale>();
      if (scaler != null) {
        // Stops the pulse so a star pulsed on an earlier pass does not keep pulsing alongside the
        // new PulseScale that PulseStar adds.
        scaler.StopPulse(true);
      }

      scaler = stars[i].GetComponent<PulseScale>();
      if (scaler != null) {
        scaler.StopPulse(true);
      }

      ActivateCollectionEffects(true, i);
    }
  }

  /// <summary>
  /// completedStars is a count, so stars below it are full and star completedStars is the one in
  /// progress. With justCollected, star completedStars - 1 is the one just filled and nothing above
  /// it is shown.
  /// </summary>
  public void SetStarNumber(ChallengeProgress challenge, bool justCollected = false) {
    Reset();
    int completedStars = challenge.CompletedStars;

    for (int i = 0; i < stars.Count; i++) {
      // With 2 completed stars, index 3 and up is hidden. With justCollected, index 2 is hidden as
      // well, because the new star is index 1.
      if (((i > completedStars) || (justCollected && (i > completedStars - 1)))) {
        // This star will never be filled--hide it.
        stars[i].SetActive(false);
        starEffects[i].SetActive(false);
      }
      else {
        starEffects[i].SetActive(true);
        if (justCollected && (i == completedStars - 1)) {
          // This is the star that was just filled.  Show the glitter idle animation (on the old star, it will be swapped out below).
          SetStarLevel(i, 1f);
          GameObjectUtils.GetChildGameObjectByName(starEffects[i], "GLITTER Idle").SetActive(true);
          ActivatePinwheelEffect(true, i);
        }
        else if (justCollected && (i < completedStars - 1)) {
          // This star has been previously filled.
          ActivatePinwheelEffect(false, i);
          ActivateCollectionEffects(false, i);
          SetStarLevel(i, 1f);
          GameObjectUtils.GetChildGameObjectByName(starEffects[i], "GLITTER Idle").SetActive(true);
        }
        else {
          ActivateCollectionEffects(false, i); // Don't show the "stars exploding out" or "star burst animation" effects which only happen on filling
          if (i == completedStars) {
            // This is the highest star that has yet been unlocked.  Show its progress.
            ActivatePinwheelEffect(true, i);
            // Progress clips the star sprite from 0 to 1, so a 0.4 result fills 40% of its height.
            SetStarLevel(i, (float)CalculateStarPercentage(challenge));
            PulseStar(i);
            // No star idle animation needed as the star is not filled.
            GameObjectUtils.GetChildGameObjectByName(starEffects[i], "GLITTER Idle").SetActive(false);
          }
          else {
            // This is a previously filled star.
            ActivatePinwheelEffect(false, i);
            SetStarLevel(i, 1f);
            // Show the glitter idle effect based on this star being filled (and never the star burst effect)
            GameObjectUtils.GetChildGameObjectByName(starEffects[i], "GLITTER Idle").SetActive(true);
          }
        }
      }
    }
  }

  /// <summary>
  /// Simulate fast-forwards the particles by t seconds before Play, so the pinwheel appears already
  /// spread out rather than starting from empty.
  /// </summary>
  private void ActivatePinwheelEffect(bool active, int index, float t = 1f) {
    // Rotating star thing
    GameObjectUtils.GetChildGameObjectByName(starEffects[index], "Pinwheel1").SetActive(active);
    GameObjectUtils.GetChildGameObjectByName(starEffects[index], "Pinwheel2").SetActive(active);
    
    if (active) {
      // Ensure particles are started
      var particles1 = GameObjectUtils.GetChildGameObjectByName(starEffects[index], "Pinwheel1").GetComponent<ParticleSystem>();
      particles1.Simulate(t);
      particles1.Play();

      var particles2 = GameObjectUtils.GetChildGameObjectByName(starEffects[index], "Pinwheel2").GetComponent<ParticleSystem>();
      particles2.Simulate(t);
      particles2.Play();
    }
  }

  private void PulseStar(int index) {
    // A new PulseScale is added on each call, and Reset only stops the ones already there.
    PulseScale p = starBGs[index].AddComponent<PulseScale>();
    p.targetPulseScale = 1.2f;
    p.runContinuously = true;
    p.pulseSpeed = 1f;
    p.Pulse();

    p = stars[index].AddComponent<PulseScale>();
    p.targetPulseScale = 1.2f;
    p.runContinuously = true;
    p.pulseSpeed = 1f;
    p.Pulse();
  }

  /// <summary>
  /// Names are looked up under starEffects[index]. Only "GLITTER Burst" is checked for null, so
  /// every other child must exist in the prefab.
  /// </summary>
  private void ActivateCollectionEffects(bool activate, int index) {
    GameObjectUtils.GetChildGameObjectByName(starEffects[index], "Small Star Burst").SetActive(activate);
    GameObjectUtils.GetChildGameObjectByName(starEffects[index], "Star Outline").SetActive(activate);
    GameObjectUtils.GetChildGameObjectByName(starEffects[index], "Star").SetActive(activate);
    GameObjectUtils.GetChildGameObjectByName(starEffects[index], "Large_Flash").SetActive(activate);
    GameObjectUtils.GetChildGameObjectByName(starEffects[index], "Pinwheel Burst").SetActive(activate);
    // For challenges without glitter
    var glitterBurst = GameObjectUtils.GetChildGameObjectByName(starEffects[index], "GLITTER Burst");
    
    if (glitterBurst != null) {
      glitterBurst.SetActive(activate);	
    }
  }

  /// <summary>
  /// "AND" averages the goals: 0.5 and 1.0 give 0.75. Any other relationship takes the best single
  /// goal: 0.5 and 1.0 give 1.0. With no goals, "AND" divides decimal by zero and throws.
  /// </summary>
  private decimal CalculateStarPercentage(ChallengeProgress challenge) {
    decimal result = 0;
    var currentGoalsCount = challenge.CurrentGoals.Count;

    for (var i=0; i < currentGoalsCount; i ++) {
      var goal = challenge.CurrentGoals[i];

      if (challenge.GoalRelationship == "AND") {
        result = result + goal.PercentComplete;
      }
      else {
        if (result < goal.PercentComplete) { //unless there is a better value, we take best one of options
          result = goal.PercentComplete;
        }
      }
    }

    if (challenge.GoalRelationship == "AND") {
      result = result / currentGoalsCount;
    }

    return result;
  }

  private void SetStarLevel(int index, float progress) {
    stars[index].SetActive(true);
    tk2dClippedSprite s = stars[index].GetComponent<tk2dClippedSprite>();

    if (s != null) {
      s.ClipRect = new Rect(0, 0, 1, progress);
    }
  }

}
