/*
 * Shows a download dialog for the current journey: Awake fills the title and body from the
 * journey's config card, initialises the journey card and starts its download, and Update waits
 * until the card reports ready before dismissing all dialogs and transitioning to the strip.
 */
using System;
using UnityEngine;
using DorveRo.LiteConfig;

public class DownloadJourneyDialog : Dialog {
  private JourneyCard card;
  private bool once;
  private bool downloadStarted;

  protected override void Awake() {
    GameObject go = GameObject.Find("Body/JourneyCard");
    tk2dTextMesh title = GameObject.Find("Body/NP-titleText").GetComponent<tk2dTextMesh>();
    tk2dTextMesh bodyText = GameObject.Find("Body/BodyText").GetComponent<tk2dTextMesh>();

    // The card config is looked up by the journey name the journey controller reports as current.
    string challenge = MetaControllers.GetInstance().JourneyController.getCurrentJourneyName();
    var model = LiteConfigAdapter.Instance.DataModel;
    var config = model.GetJourneyCard(challenge);

    if (config == null) {
      Debug.LogError("Could not find Journey card: " + challenge);
      // card stays null here, and Update closes the dialog.
      base.Awake();
      return;
    }

    if (title != null) {
      // The title shows the public name in upper case, and the body text prefixes it with
      // "Downloading ".
      tk2dTextMeshUtils.SetText(title, config.PublicName.ToUpper());
    }

    if (bodyText != null) {
      tk2dTextMeshUtils.SetText(bodyText, "Downloading " + config.PublicName);
    }

    if (go != null) {
      this.card = go.GetComponent<JourneyCard>();
    }

    if (this.card != null) {
      this.card.Init(config);

      GameObject o = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/JourneyCard/SnipeIcon");

      if (o != null) {
        o.SetActive(false);
      }

      this.card.DownloadIfRequired();
    }

    base.Awake();
  }

  /// <summary>
  /// Once the card is ready, dialogs close and the strip transition fires only once, guarded by
  /// once. Without a card, dialogs close once and no transition fires.
  /// </summary>
  protected override void Update() {
    if (this.card == null || this.card.IsReady()) {
      if (!once) {
        DialogManager.GetInstance().DismissAllDialogs();
        if (this.card != null) {
          EventManager.OnTransitionToStrip();
        }
        once = true;
      }
    }
    else if (!downloadStarted) {
      // Retries the download each frame until the card reports it is downloading; after that only
      // readiness is polled.
      this.card.DownloadIfRequired();

      if (this.card.IsDownloading()) {
        downloadStarted = true;
      }
    }

    base.Update();
  }
}
