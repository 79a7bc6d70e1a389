/*
 * Shows a starter pack offer and its countdown. For its whole lifetime the component listens to
 * StarterPackTimerTick and writes the remaining hours, minutes and seconds as two-digit text.
 * Configure runs once per instance: a STATIC banner only wires its buy button to open the dialog,
 * while a DYNAMIC one fills in chips and prices from PromoManager's StarterPackController and
 * makes its button buy the product. ShowStarterPackDialog loads the dialog prefab and configures
 * the display inside it as DYNAMIC.
 */
using UnityEngine;
using System;

public class StarterPackDisplay : MonoBehaviour
{
	/// <summary>
	/// Guards Configure so that a second call does not attach the button handlers again.
	/// </summary>
	bool isConfigured;

	tk2dTextMesh hoursText;
	tk2dTextMesh minutesText;
	tk2dTextMesh secondsText;

	/// <summary>
	/// -1 marks that the DiscountPrice x position has not been captured yet; after the first
	/// capture, the shift is always worked out from that stored layout position.
	/// </summary>
	private float discountPriceOriginalXPos = -1f;

	void Awake()
	{
        EventManager.StarterPackTimerTick += this.OnStarterPackTimerTick;
	}

	void OnDestroy()
	{
		EventManager.StarterPackTimerTick -= this.OnStarterPackTimerTick;
	}

	/// <summary>
	/// The text meshes are looked up lazily and retried on every tick while they are missing; a
	/// field that is still missing is skipped.
	/// </summary>
	void OnStarterPackTimerTick(TimeSpan timeRemaining)
	{
		Transform child;

		if (this.hoursText == null)
		{
			child = this.transform.Find("Timer/Counter/HoursText");
			if (child != null)
			{
				this.hoursText = child.GetComponent<tk2dTextMesh>();
			}
		}

		if (this.minutesText == null)
		{
			child = this.transform.Find("Timer/Counter/MinutesText");
			if (child != null)
			{
				this.minutesText = child.GetComponent<tk2dTextMesh>();
			}
		}

		if (this.secondsText == null)
		{
			child = this.transform.Find("Timer/Counter/SecondsText");
			if (child != null)
			{
				this.secondsText = child.GetComponent<tk2dTextMesh>();
			}
		}

		if (this.hoursText != null)
		{
			// Values below 10 get a leading zero, so 5 shows "05" and 12 shows "12". Hours is the
			// hours component only, so 1 day 3 hours shows "03".
			this.hoursText.SetText(((timeRemaining.Hours < 10) ? "0" : string.Empty) + timeRemaining.Hours);
		}

		if (this.minutesText != null)
		{
			this.minutesText.SetText(((timeRemaining.Minutes < 10) ? "0" : string.Empty) + timeRemaining.Minutes);
		}

		if (this.secondsText != null)
		{
			this.secondsText.SetText(((timeRemaining.Seconds < 10) ? "0" : string.Empty) + timeRemaining.Seconds);
		}
	}

	void OnBuyStarterPack(BaseButton button)
	{
		// The purchase starts only while GUI input is enabled, and it passes no callbacks.
		if (GuiWidgetManager.GetInstance().IsInputEnabled())
		{
			IAPPurchaser.BuyCredits(PromoManager.GetInstance().StarterPackController.IAPProduct, null, null);
		}
	}

	void OnShowStarterPackDialog(BaseButton button)
	{
		if (GuiWidgetManager.GetInstance().IsInputEnabled())
		{
			StarterPackDisplay.ShowStarterPackDialog();
		}
	}



	public void Configure(StarterPackController.BannerTypes bannerType)
	{
		if (!this.isConfigured)
		{
			this.isConfigured = true;

			Transform child;
			StarterPackController spc = PromoManager.GetInstance().StarterPackController;

			switch (bannerType)
			{
				case  StarterPackController.BannerTypes.STATIC:
					child = this.transform.Find("BuyBtn");
					if (child != null)
					{
						ScalingButton btn = child.GetComponent<ScalingButton>();
						btn.ButtonPressedEvent += OnShowStarterPackDialog;
					}
					break;
				case StarterPackController.BannerTypes.DYNAMIC:
					child = this.transform.Find("Chips");
					if (child != null)
					{
						child.GetComponent<tk2dTextMesh>().SetText(NumberFormatter.FormatNumber((long)spc.Chips, NumberFormatter.FORMATTING.SHORT, 2));
					}

					child = this.transform.Find("OriginalPrice");
					if (child != null)
					{
						// Math.Round defaults to rounding half to even, so 4.5 shows "$4" and 5.5
						// shows "$6".
						child.GetComponent<tk2dTextMesh>().SetText("$" + Math.Round(spc.OriginalPrice, 0));
					}

					child = this.transform.Find("DiscountPrice/Dollars");
					if (child != null)
					{
						child.GetComponent<tk2dTextMesh>().SetText("$" + Math.Truncate(spc.DiscountPrice));
					}

					child = this.transform.Find("DiscountPrice/Cents");
					if (child != null)
					{
						// With 4.99 the dollars text reads "$4" and the cents work out to
						// truncate(0.99 × 100) = 99, giving ".99". With 7.5 the cents are 50 and
						// show ".50".
						decimal cents = Math.Truncate((spc.DiscountPrice - Math.Truncate(spc.DiscountPrice)) * 100);
						child.GetComponent<tk2dTextMesh>().SetText("." + ((int)cents).ToString("00"));
					}

					child = this.transform.Find("DiscountPrice");
					if (child != null)
					{
						if (discountPriceOriginalXPos == -1f)
						{
							discountPriceOriginalXPos = child.localPosition.x;
						}
						// A discount price with a single whole-dollar digit moves the block 50
						// units left. For example, 4.99 sits at the original x − 50, while 19.99
						// stays at the original x.
						child.localPosition = new Vector3((Math.Truncate(spc.DiscountPrice) < 10) ? (discountPriceOriginalXPos - 50f) : discountPriceOriginalXPos, child.localPosition.y, child.localPosition.z);
					}

					child = this.transform.Find("BuyBtn");
					if (child != null)
					{
						ScalingButton buyButton = child.GetComponent<ScalingButton>();
						buyButton.ButtonPressedEvent += OnBuyStarterPack;
					}
					break;
			}

			// Fills the timer text at once from TimeLeft instead of waiting for the first tick.
			OnStarterPackTimerTick(spc.TimeLeft);
		}
	}


	/// <summary>
	/// The callback runs after the display has been configured, and it still runs when
	/// "Body/StarterPackDisplay" or its component is not found.
	/// </summary>
	public static void ShowStarterPackDialog(Action<Dialog> callback = null)
	{
        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/StarterPackDialog", delegate(Dialog d)
        {
			GameObject child = GameObjectUtils.GetChildGameObjectByName(d.gameObject, "Body/StarterPackDisplay");

			if (child != null)
			{
				StarterPackDisplay spd = child.GetComponent<StarterPackDisplay>();

				if (spd != null)
				{
					spd.Configure(StarterPackController.BannerTypes.DYNAMIC);
				}
			}

			if (callback != null)
			{
				callback(d);
			}
        }, DialogManager.DialogTagEnum.None, null, false);
	}
}
