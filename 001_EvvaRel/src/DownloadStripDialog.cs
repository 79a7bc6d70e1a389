/*
 * Initialises the strip card and starts its download on Awake, then each frame checks readiness
 * and, the first time it is ready, dismisses all dialogs and transitions to the strip, guarded by
 * once.
 */
using UnityEngine;

public class DownloadStripDialog : Dialog {
  private StripCard card;
  private bool once;

  protected override void Awake() {
    GameObject go = GameObject.Find("Body/StripCard");

    if (go != null) {
      this.card = go.GetComponent<StripCard>();
    }

    if (this.card != null) {
      this.card.Init();

      GameObject o = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/StripCard/SnipeIcon");

      if (o != null) {
        o.SetActive(false);
      }

      this.card.DownloadIfRequired();
    }

    base.Awake();
  }

  protected override void Update() {
    if (this.card.IsReady()) {
      if (!once) {
        DialogManager.GetInstance().DismissAllDialogs();
        EventManager.OnTransitionToStrip();
        once = true;
      }
    }

    base.Update();
  }
}
