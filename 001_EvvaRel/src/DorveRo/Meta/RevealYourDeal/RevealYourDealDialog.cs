/*
 * Runs a pick-one reveal dialog. The player taps one of several hidden buttons. The chosen one
 * shows the cached product's price with a "Win" animation, and each other button shows a fake
 * product price with a "Lose" animation. The chosen index is saved in PlayerPrefs, so if the
 * dialog reopens while the controller still has time remaining, Start replays the same reveal at
 * once instead of asking again. Buy and close stay disabled until the reveal animations start. A
 * countdown (a fresh 10 minutes, or whatever time remains) closes the dialog when it runs out, and
 * OK buys the product.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Framework;
using Object = UnityEngine.Object;
using DorveRo.Network;


namespace DorveRo.Meta.RevealYourDeal
{
  public class RevealYourDealDialog : Dialog
  {
    [SerializeField]
    GameObject timerTextObject = null;

    TimerText timer;

    ScalingButton buyBtn;
    ScalingButton closeBtn;

    [SerializeField]
    tk2dTextMesh chipAmountText;

    [SerializeField] private BaseButton[] buttons = null;
    [SerializeField] private tk2dTextMesh[] WinText = null;

    [SerializeField] private tk2dTextMesh[] LoseText = null;

    public Action onCloseCallback;

    protected override void Start()
    {
      base.Start();
      
      if (okButton != null)
      {
        buyBtn = okButton.GetComponent<ScalingButton>();
      }

      if ( closeButton != null )
      {
        closeBtn = closeButton.GetComponent<ScalingButton>();
      }

      DisableDialogButtons(true);
      DisableSelectionButtons(true);

      // Handlers are attached here and detached in OnClose, so a closed dialog stops reacting to
      // presses.
      foreach (BaseButton btn in buttons)
      {
        btn.ButtonPressedEvent += OnButtonPressed;
      }
      
      if (chipAmountText != null)
      {
        // CreditsTotal is cast to int, which truncates any fraction before it is formatted in the
        // short number style.
        int creditsTotal = (int) Singleton<RevealYourDealController>.Instance.cachedProduct.CreditsTotal;
        chipAmountText.text = NumberFormatter.FormatNumber(creditsTotal, NumberFormatter.FORMATTING.SHORT, 2);
        chipAmountText.Commit();
      }

      // With no time remaining this is a fresh offer: the picks unlock after a short delay.
      // Otherwise the saved pick is replayed without input.
      if (Singleton<RevealYourDealController>.Instance.hasTimeRemaining == false)
      {
        StartCoroutine(turnOnButtons());
      }
      else
      {
        ProcessSelection(PlayerPrefs.GetInt("RevealYourDealSelectedIndex"));
      }

    }

    IEnumerator turnOnButtons()
    {
      yield return new WaitForSeconds(.4f);
      DisableSelectionButtons(false);
    }

    /// <summary>
    /// Passing true disables and greys out buy and also hides the close button entirely, so the
    /// player cannot leave before the reveal.
    /// </summary>
    void DisableDialogButtons(bool isDisable)
    {
      if ( buyBtn != null )
      {
        buyBtn.SetButtonEnabled(isDisable == false);
        buyBtn.ColorButtonDeactivated(isDisable);
      }

      if ( closeBtn != null )
      {
        closeBtn.gameObject.SetActive(isDisable == false);
        closeBtn.SetButtonEnabled( isDisable == false);
        closeBtn.ColorButtonDeactivated(isDisable);
      }
    }

    void DisableSelectionButtons(bool isDisable)
    {
      foreach (BaseButton button in buttons)
      {
        button.SetButtonEnabled(isDisable == false);
      }
    }

    protected void SetTimer()
    {
      // The TimerText may sit on the object itself or on one of its children.
      timer = timerTextObject.GetComponent<TimerText>();

      if (timer == null)
      {
        timer = timerTextObject.GetComponentInChildren<TimerText>();
      }

      // Only a fresh offer starts the controller's clock, at 10 minutes. A reopened dialog resumes
      // from the controller's remaining time.
      if (Singleton<RevealYourDealController>.Instance.hasTimeRemaining == false)
      {
        timer.Initialize(new TimeSpan(0, 10, 0), TimerExpired);
        Singleton<RevealYourDealController>.Instance.StartTimer();
      }
      else
      {
        timer.Initialize(Singleton<RevealYourDealController>.Instance.GetTimeRemaining(), TimerExpired);
      }
    }
    public override void OnOk()
    {
      Singleton<RevealYourDealController>.Instance.PurchaseProduct();

      base.OnOk();
    }

    protected void TurnOnObjects(List<GameObject> objects, bool enable)
    {
      foreach (GameObject go in objects)
      {
        go.SetActive(enable);
      }
    }
    void TimerExpired()
    {
      // Unity reports a destroyed component as equal to null, so an expiry that fires after the
      // dialog is gone does nothing.
      if (this != null)
      {
        OnClose();
      }
    }

    public override void OnClose(bool forceIfInputDisabled = false)
    {
      foreach (BaseButton btn in buttons)
      {
        btn.ButtonPressedEvent -= OnButtonPressed;
      }
      
      // The close callback runs after the base close has finished.
      base.OnClose(forceIfInputDisabled);

      if (onCloseCallback != null)
      {
        onCloseCallback();
      }
    }

    public void OnButtonPressed(BaseButton Btn)
    {
      // Locking the picks first means a second tap cannot start another reveal.
      DisableSelectionButtons(true);

      int index = 0;
      
      // If the pressed button is not in the array, nothing is saved and index stays 0.
      for ( int i=0; i<buttons.Length; i++ )
      {
        BaseButton btn = buttons[i];
        if (Btn == btn)
        {
          PlayerPrefs.SetInt("RevealYourDealSelectedIndex", i);
          index = i;
        }        
      }
      ProcessSelection(index);     
    }

    public void ProcessSelection( int selectedIndex)
    {
      // Fake prices are used in order by the unpicked buttons that have an Animator. For example,
      // with 3 buttons and pick 1, button 0 gets fake price 0 and button 2 gets fake price 1.
      // cachedFakeProducts needs at least that many entries, and WinText and LoseText need an
      // entry per button.
      int fakeProductIndex = 0;
      Animator winAnimator = null;
      List<Animator> lose = new List<Animator>();

      for ( int i=0; i<buttons.Length; i++ )
      {
        BaseButton btn = buttons[i];
        Animator animator = btn.gameObject.GetComponent<Animator>();
        if (animator == null)
        {
          animator = btn.gameObject.GetComponentInChildren<Animator>();
        }
      
        if (selectedIndex == i)
        {
          if (animator != null)
          {
            int won = (int)Singleton<RevealYourDealController>.Instance.cachedProduct.Price;
            tk2dTextMesh txtMesh = WinText[i];
            if (txtMesh != null)
            {
              txtMesh.text = won.ToString();
              txtMesh.Commit();
            }
            winAnimator = animator;
          }
        }
        else
        {
          if (animator != null)
          {
            int price = (int)Singleton<RevealYourDealController>.Instance.cachedFakeProducts[fakeProductIndex++];

            tk2dTextMesh txtMesh = LoseText[i];
            if (txtMesh != null)
            {
              txtMesh.text = price.ToString();
              txtMesh.Commit();
            }
            
            lose.Add(animator);
          }
        }
      }
      AnimateFlow(winAnimator, lose); 
      // The timer starts only after a selection has been processed, whether it came from a tap or
      // a replay.
      SetTimer();
    }

    public void AnimateFlow(Animator win, List<Animator> lose)
    {
      StartCoroutine(coAnimateFlow(win, lose));
    }

    public IEnumerator coAnimateFlow(Animator win, List<Animator> lose)
    {

      if (win != null)
      {
        win.Play("Win");
      }

      foreach (Animator anim in lose)
      {
        anim.Play("Lose");
      }

      yield return new WaitForSeconds(0.1f);

      // Buy and close are re-enabled 0.1 seconds after the animations start.
      DisableDialogButtons(false);
    }
  }
}
