/*
 * Shows one of two messages by hiding the other: the unlock variant hides allCompleted, and the
 * completion variant hides allUnlocked.
 */
using UnityEngine;

public class NoMoreChallengesDialog : Dialog {
  public NoMoreChallengesDialog() {
  }

  public void SetDialogTextForUnlock() {
    GameObject childNode = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/InnerContentArea/InnerBackgroundTop/allCompleted");
    childNode.SetActive(false);
  }

  public void SetDialogTextForCompletion() {
    GameObject childNode = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/InnerContentArea/InnerBackgroundTop/allUnlocked");
    childNode.SetActive(false);
  }
}
