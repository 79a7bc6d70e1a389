/*
 * Holds one optional callback and runs it when AnimationComplete is invoked, doing nothing while
 * no callback is assigned.
 */
using System;
using UnityEngine;

public class AnimatorEventTrigger : MonoBehaviour
{
  private Action _onAnimationComplete;

  public Action OnAnimationComplete
  {
    get
    {
      return this._onAnimationComplete;
    }
    set
    {
      this._onAnimationComplete = value;
    }
  }

  public void AnimationComplete()
  {
    if (this._onAnimationComplete == null)
      return;
    this._onAnimationComplete();
  }
}
