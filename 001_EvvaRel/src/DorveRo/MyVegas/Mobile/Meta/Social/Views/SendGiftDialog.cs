/*
 * Gift-sending dialog. Awake sets the gift to half the saved last purchase; when the player is not
 * logged in to Facebook it shrinks the dialog to zero scale, and Start then hands off to the
 * connect dialog with that amount. When logged in, Start subscribes to SuggestedFriendsReceived,
 * disables both buttons, requests suggested friends and animates a loading label until the reply
 * arrives. The reply builds one FacebookFriendSliderModel per friend and fills the slider. Update
 * enables sending once a friend is selected, and sending dismisses the dialog and raises
 * SendGiftAppRequest with the gift, friend and level.
 */
using DorveRo.MyVegas.Mobile.Meta.Events;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Social;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Views
{
	public class SendGiftDialog : Dialog
	{
		public ScalingButton moreFriendsButton;
		public ScalingButton sendGiftButton;
		public GameObject facebookConnectDialog;
		public GameObject moreFriendsDialog;
		public GameObject confirmDialog;
		public tk2dTextMesh chipAmountTextMesh;
		private GiftingDataInfo giftData;

		// Friends list & loading stuff
		public tk2dTextMesh loadingTextMesh;
		/// <summary>
		/// Set only by initializeFriendsList, and stops the LoadFriendsList coroutine at its next
		/// check.
		/// </summary>
		private bool friendsListLoaded;
		public LinkedElementSlider slider;
		public GameObject sliderItem;
		public GameObject sliderList;

		public GiftingDataInfo GiftData
		{
			get{ return giftData;}

			set{
				giftData = value;

				Trace.TraceInformation ("Setting gifting data for gift dialog with data: " + 
					(giftData != null ? giftData.ToString() : "Gifting data is being set to null!"));

				if (giftData != null) {
					SetGiftAmountText((int)giftData.CreditsValue);
				}
			}
		}

		protected override void Awake()
		{
			// A missing LastPurchase key gives 0; halving is done in decimal and later truncated
			// to int for display, so 4999 becomes 2499.5, shown as 2499.
			GiftData = new GiftingDataInfo()
			{
				CreditsValue = PlayerPrefs.HasKey("LastPurchase") ?
					PlayerPrefs.GetInt("LastPurchase") / 2.0m : 0,
			};

			if (!FacebookManager.Instance.IsLoggedIn) {
				// Disable the animations, as we will automatically close the dialog
				shouldAnimateIn = false;
				shouldAnimateOut = false;
				transform.localScale = new Vector3(0f, 0f, 0f);
			} else {
				moreFriendsButton.ButtonPressedEvent += OnMoreFriendsButtonPressed;
				sendGiftButton.ButtonPressedEvent += OnSendGiftButtonPressed;
			}
			SetGiftAmountText((int)GiftData.CreditsValue);

			// Raised with the confirm dialog on every Awake, logged in or not.
			EventController.TriggerEvent("SendDialogInit", confirmDialog);
			base.Awake();
		}

		protected override void Start ()
		{
			if (!FacebookManager.Instance.IsLoggedIn) {
				// If we're not logged in, disable the dialog and go to the connect dialog
				shouldAnimateIn = false;
				shouldAnimateOut = false;
				transform.localScale = new Vector3(0f, 0f, 0f);
				if (facebookConnectDialog != null) 
				{
					SendGiftNotConnectedDialog notConDialog = DialogManager.GetInstance().ShowDialog(facebookConnectDialog, DialogManager.DialogTagEnum.None) as SendGiftNotConnectedDialog;
					if(notConDialog != null)
					{
						notConDialog.SetGiftAmount((int)GiftData.CreditsValue);
					}
				}
				else
				{
					Trace.TraceError("FacebookConnectDialog in SendGiftDialog not set, exiting");
				}
			} else {
				// Subscribes before GetSuggestedFriends is raised, so a reply raised during that
				// trigger is still handled.
				RegisterEvents();
				// Send stays disabled until Update sees a selection, and More Friends until the
				// friend-list reply.
				moreFriendsButton.SetButtonEnabled (false);
				sendGiftButton.SetButtonEnabled (false);
				EventController.TriggerEvent ("GetSuggestedFriends");
				StartCoroutine (LoadFriendsList());
			}

			base.Start();

		}

		public void RegisterEvents()
		{
			// Register for events
			EventController.OnEvent<GiftingFriends>("SuggestedFriendsReceived", initializeFriendsList);
		}

		// Coroutine that displays "Loading Friends..." when we're not ready
		public IEnumerator LoadFriendsList()
		{
			int  numDots = 0;
			string str = "Loading Friends";
			string dots = "...";

			var currTime = DateTime.UtcNow;

			// numDots cycles 0, 1, 2, 3, 0, giving zero to three dots after the label.
			while (!friendsListLoaded) {
				tk2dTextMeshUtils.SetText (loadingTextMesh, str + dots.Substring (0, numDots));
				numDots++;

				if (numDots > 3) {
					numDots = 0;
				}

				// Iterate for about 300 ms, then update again
				var timeDifference = DateTime.UtcNow - currTime;
				// Yields one frame at a time while the millisecond part of the elapsed span is at
				// most 300, then restarts the timer.
				while (timeDifference.Milliseconds <= 300) {
					timeDifference = DateTime.UtcNow - currTime;
					yield return null;
				}
				currTime = DateTime.UtcNow;
			}

			tk2dTextMeshUtils.SetText (loadingTextMesh, string.Empty);
		}

		private bool initializeFriendsList (GiftingFriends giftingFriends)
		{
			friendsListLoaded = true;
			// Enabled on any reply, including an empty one, so the player can still open the More
			// Friends dialog.
			moreFriendsButton.SetButtonEnabled (true);
			// Check for null friends
			if (giftingFriends == null 
				|| giftingFriends.Friends == null 
				|| giftingFriends.Friends.Count == 0) {
				tk2dTextMeshUtils.SetText (loadingTextMesh, "We are sorry, we couldn't find any friends.");
				return false;
			}

			// Get friend models & set size
			List<SliderElementModel> friendModels = new List<SliderElementModel> ();

			foreach (GiftingFriends.Friend friend in giftingFriends.Friends) {
				// Convert.ToInt64 throws on a non-numeric id; each model starts its own
				// asynchronous user lookup.
				friendModels.Add (new FacebookFriendSliderModel (Convert.ToInt64 (friend.FacebookId), friend.Level));
			}
			// Only x moves; y and z are kept.
			sliderList.transform.localPosition = new Vector3 (moveListPosition(giftingFriends.Friends.Count), sliderList.transform.localPosition.y, sliderList.transform.localPosition.z);

			slider.Initialize (sliderItem, friendModels, sliderList, 5);

			return false;
		}

		/// <summary>
		/// if there are fewer than four friends we want to move the list
		/// to show the more friends button
		/// </summary>
		/// <returns>new X position</returns>
		/// <param name="numFriends">Number of friends.</param>
		private float moveListPosition(int numFriends){
			// Shifts right one cell width per missing slot below four, so two friends move the
			// list by two cells; numFriends is at least 1 here, since an empty list returns
			// earlier.
			if (numFriends < 4) {
				float oldPosition = sliderList.transform.localPosition.x;
				float cellWidth = sliderItem.GetComponent<SliderElementView>().getElementSize().x;
				for (int i = 0; i < 4 - numFriends; i++) {
					oldPosition += cellWidth;
				}
				return oldPosition;
			}
			return sliderList.transform.localPosition.x;
		}



		void SetGiftAmountText(int chips)
		{
			if (chipAmountTextMesh != null)
			{
				// Formats GiftData.CreditsValue truncated to int, in short form with two decimals.
				tk2dTextMeshUtils.SetText(chipAmountTextMesh, NumberFormatter.FormatNumber(((int)GiftData.CreditsValue), NumberFormatter.FORMATTING.SHORT, 2));
			}
		}

		void OnMoreFriendsButtonPressed(BaseButton button)
		{
			var dialog = DialogManager.GetInstance().ShowDialog(moreFriendsDialog, DialogManager.DialogTagEnum.None) as MoreFriendsDialog;

			if (dialog != null)
			{
			}
		}

		void OnSendGiftButtonPressed(BaseButton button)
		{

			// Dismisses first, then raises the event with the selected friend's info and the level
			// from its model.
			DialogManager.GetInstance().DismissDialog();

			EventController.TriggerEvent ("SendGiftAppRequest",
				GiftData,
				slider.GetSelectedFriendInfo (),
				slider.GetSelectedFriendModel().FacebookPlayerLevel);
		}

		protected override void Update()
		{
			base.Update();

			// Only ever enables the button; clearing the selection does not disable it again.
			if (slider != null && slider.getFirstSelectedModel() != null) {
				sendGiftButton.SetButtonEnabled (true);
			}
		}

		public override void OnClose(BaseButton button)
		{
			// Raised on close, before the base class handles it.
			EventController.TriggerEvent("GiftingFlowEnd");
			base.OnClose(button);
		}
	}
}
