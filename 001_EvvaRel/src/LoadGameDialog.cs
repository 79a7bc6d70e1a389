using System.Collections;
using DorveRo.LiteConfig;

//confirmation dialog for loading a game when in the lobby
public class LoadGameDialog : Dialog {
	const float POST_DOWNLOAD_PAUSE_DELAY = 2f; //slight delay for the download product to show 100%
	private ProgressCard gameCard;

	//INIT::------------------------------
	protected override void Awake() {
		base.Awake();
		this.gameCard = this.transform.FindChild("Body/InnerContentArea/GameCard").GetComponent<ProgressCard>();
		// Unsubscribed in OnDestroy; otherwise a destroyed dialog would keep receiving cache-clean
		// events.
		EventManager.AssetBundleCacheClean += this.RefreshGameCard; //NOTE this is added so that if we reclaim disk mid-download, the card will reset
	}

	protected override void OnDestroy() {
		EventManager.AssetBundleCacheClean -= this.RefreshGameCard;
		// Stopping by name works only because the coroutine was started with the same string.
		StopCoroutine("coMonitorDownload"); //if this dialog gets killed early, kill the monitor coroutine
		base.OnDestroy();
	}

	//check to see if the game slice download is complete, and then proceed into the game
	IEnumerator coMonitorDownload() {
		// Polls once per frame until the card reports ready; has no timeout.
		while (!this.gameCard.IsReady()) {
			yield return null;
		}

		//slight delay so product download meter graphic can display it's 100% once before progressing
		float startTime = TimeManager.GetInstance().RealTime;
		// Uses TimeManager real time rather than scaled game time for the pause.
		while (TimeManager.GetInstance().RealTime - startTime < POST_DOWNLOAD_PAUSE_DELAY) {
			yield return null;
		}

		//then load game
		OnOk();
	}

	void RefreshGameCard() {
		this.gameCard.Refresh();
	}

	public void Init(string gameName) {
		this.gameCard.Init(LiteConfigAdapter.Instance.DataModel.GetGameCard(gameName));
		ScalingButton sb = gameCard.gameObject.GetComponent<ScalingButton>();
		sb.ButtonPressedEvent += GameCardPressed;
		gameCard.DownloadIfRequired();
		StartCoroutine("coMonitorDownload");
	}

	public void GameCardPressed(BaseButton button) {
		if (this.gameCard.IsLaunchable()) {
			// Stopping the monitor as well prevents OnOk from running a second time when the
			// download finishes.
			button.IsAcceptingInput = false; //no button double-presses
			StopCoroutine("coMonitorDownload");
			OnOk();
		} else {
			// A card that is not launchable yet restarts or resumes its download; the monitor
			// coroutine is still waiting.
			this.gameCard.DownloadIfRequired();
		}
	}

    public override void OnClose(BaseButton button)
    {
        base.OnClose(false);
        // Runs after the base close so queued global events can be checked once this dialog is
        // gone.
        GlobalEventManager.GetInstance().CheckSupressQueue();
    }
}
