/*
 * Progress card for the strip, which has no card bundle: CheckCardReady always succeeds, so
 * configuration goes straight to the unlock check and the strip's bundles from config. The
 * overrides replace the base labels and toggle the title, and a locked strip stays clickable so
 * ShowLockedTooltip can be shown.
 */
using System.Collections.Generic;
using DorveRo.LiteConfig;
using UnityEngine;

public class StripCard : ProgressCard
{
  protected const string LOCKED_TOOLTOP_TEXT = "KEEP PLAYING TO UNLOCK";
  protected List<string> downloadBundleNames = null;
  protected Tooltip tooltip = null;

  public void Init()
  {
    // ShowLockedTooltip needs the tooltip that this callback stores.
    Tooltip.Create(gameObject, Vector3.zero, delegate(Tooltip tooltip)
    {
      this.tooltip = tooltip;
    });
    
    ConfigureAvailability(Availability.Available);
  }

  public void SetTitle(string titleText)
  {
    if(this.titleText != null && titleText != null)
    {
      tk2dTextMeshUtils.SetText(this.titleText, titleText);
    }
  }

  protected override string GetCardDownloadBundle()
  {
    return null;
  }

  protected override string GetCardBundle()
  {
    return null;
  }

  protected override List<string> GetDownloadBundles()
  {
    // Fetched from config on the first call, then reused.
    if (downloadBundleNames == null)
    {
      downloadBundleNames = ConfigManager.Config.GetBundlesForStrip();
    }
    return downloadBundleNames;
  }
  
  protected override bool CheckCardReady()
  {
    return true;
  }

  protected override void ConfigureDownloadRequired()
  {
    base.ConfigureDownloadRequired();

    SetSnipeInfo("mySTRIP AVAILABLE", "DOWNLOAD NOW", "Snipe_Load");
    
    if (title != null && title.gameObject != null)
      title.gameObject.SetActive(false);
  }

  protected override void ConfigureLocked(bool locked, int unlockLevel = 0)
  {
    // The base runs first so the locked labels and title set below replace its settings.
    base.ConfigureLocked(locked, unlockLevel);

    if(locked)
    {      
      SetSnipeInfo(string.Empty,string.Empty,"Snipe_Lock");
      if (title != null && title.gameObject != null)
        title.gameObject.SetActive(true);
    }
  }

  protected override void ConfigureReady()
  {
    base.ConfigureReady();
   
    // After the base ready setup, the snipe is cleared and the title is shown in its place.
    SetSnipeInfo(string.Empty, string.Empty, null);
    
    if (title != null && title.gameObject != null)
      title.gameObject.SetActive(true);
  }

  protected override bool CheckLocked()    
  {
    bool locked = ! GameManagerBase.GetInstance().IsStripUnlocked();   

    if (locked)
    {
      status = Status.LOCKED;

      // The strip always passes 0 as its unlock level.
      ConfigureLocked(true, 0);     
    } 
    else
    {
      ConfigureLocked(false, 0);     
    }
 
    return locked;
  }
 
  public override bool IsClickable()
  {
    if (status == Status.LOCKED)
    {
      return true;
    }

    return base.IsClickable();
  }

  public void ShowLockedTooltip()
  {
    tooltip.Show(LOCKED_TOOLTOP_TEXT, 0, 2.0f);
  }
}
