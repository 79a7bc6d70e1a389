using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Banner showing a promotion countdown under hours, minutes and seconds.
/// </summary>
public class TimerAlertBanner : MonoBehaviour
{
  // --------
  // Members
  // --------

  private tk2dTextMesh alertCountText;
  private PromoManager promoManager;

  // ----------------
  // MonoBehaviours
  // ----------------

  void Awake()
  {
    // The promo timer is first set only after the promo manager finishes loading.
    promoManager = PromoManager.GetInstance();
    // get a handle to the tk2dTextMesh component
    alertCountText = GameObjectUtils.GetChildGameObjectByName(gameObject, "AlertCountText").GetComponent<tk2dTextMesh>();

    // This handler is never removed, since OnDestroy is empty.
    EventManager.TimedPromotionRefresh += this.SetPromoTimer;
    SetVisible(false);

    StartCoroutine(coCreate());
  }

  void OnDestroy()
  {
  }

  private IEnumerator coCreate()
  {
    while (!promoManager.isLoaded)
    {
      yield return null;
    }
    
    SetPromoTimer();
  }
  
  private void SetPromoTimer()
  {
  }

  public void SetVisible(bool isVisible)
  {
    // display or hide the enclosed texts based on the isVisible argument
    foreach (Transform child in transform)
    {
      // Toggles direct children only; the banner object itself stays active.
      child.gameObject.SetActive(isVisible);
    }
  }

  public void UpdateTimer( TimeSpan timeRemaining )
  {
    // update the text after getting the "time left first"
    if(timeRemaining.TotalSeconds > 0 )
    {
      // rebuild the time without the days
      TimeSpan runTime = new TimeSpan(0, timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
      // convert the timespan to a string
      string timeString = runTime.ToString();
      // pass the string to the text mesh
      tk2dTextMeshUtils.SetText(alertCountText, timeString);
    } else
    {
      SetVisible(false);
    }
  }
}
