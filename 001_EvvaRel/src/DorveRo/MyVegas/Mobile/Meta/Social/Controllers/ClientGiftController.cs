/*
 * Runs the gift-after-purchase flow over named EventController events. A confirmed purchase, while
 * the static GiftingEnabled flag is set, saves the gift as JSON in PlayerPrefs and opens the
 * send-gift dialog. A successful send then shows the confirmation dialog and clears that saved
 * entry. RegisterEvents must run first, and SendDialogInit must supply the confirmation prefab
 * before any send succeeds.
 */
using JetBrains.Annotations;
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Meta.Events;
using DorveRo.Network.Models;
using DorveRo.Social;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta.Social.Views;
using Trace = System.Diagnostics.Trace;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Controllers {
	public class ClientGiftController {
		public const string prefsGiftingKey = "SendGiftAmount";
		
		private GiftingDataInfo currentGiftData;
		private GameObject confirmDialogPrefab;

		/// <summary>
		/// Static and false until a GiftingEnabledFlag event arrives; while it is false, purchases
		/// are still stored but no send dialog opens.
		/// </summary>
		public static bool GiftingEnabled { get; set; }

		public ClientGiftController() {
			currentGiftData = null;
		}
		
		public void RegisterEvents() {
			EventController.OnEvent<GiftingDataInfo>("PurchaseSuccessConfirm", ProcessPurchaseForGift);
			EventController.OnEvent<bool>("GiftingEnabledFlag", (isGiftingEnabled) => {
				GiftingEnabled = isGiftingEnabled;
				Trace.TraceInformation("Received gifting info from the server, setting flag to: " + GiftingEnabled);
			});
			EventController.OnEvent<GameObject>("SendDialogInit", (GameObject confirmDialogPrefab) => {
				this.confirmDialogPrefab = confirmDialogPrefab;
			});
			EventController.OnEvent<GiftingDataInfo>("GiftingFlowStart", (giftingData) => {
				PlayerPrefs.SetString(prefsGiftingKey, Newtonsoft.Json.JsonConvert.SerializeObject(giftingData));
			});
			EventController.OnEvent("GiftingFlowEnd", () => {
				PlayerPrefs.DeleteKey(prefsGiftingKey);
			});
			EventController.OnEvent<IFacebookUser, int, int>("SendGiftSuccess", OnSendGiftSuccess);
		}

		private void OnSendGiftSuccess(IFacebookUser fbUserInfo, int chipAmount, int playerLevel) {
			var confirmDialog = DialogManager.GetInstance().ShowDialog(confirmDialogPrefab) as SendGiftConfirmDialog;
			// If the shown dialog is not a SendGiftConfirmDialog, GiftingFlowEnd is never
			// triggered and the saved PlayerPrefs entry stays.
			if (confirmDialog != null) {
				confirmDialog.GiftAmount = chipAmount;
				// A null user still gets the chip amount set and still ends the flow; only the
				// name and profile picture stay unset.
				if (fbUserInfo == null) {
					Trace.TraceError("OnSendGiftSuccess returned a null FacebookUserInfo object, make sure that it's valid!");
				}
				else {
					confirmDialog.PlayerName = fbUserInfo.Name;
					confirmDialog.SetProfilePicController(fbUserInfo, playerLevel);
				}
				EventController.TriggerEvent("GiftingFlowEnd");
			}
		}
		
		private void ProcessPurchaseForGift([CanBeNull] GiftingDataInfo giftingDataInfo) {
			if (giftingDataInfo == null) {
				Trace.TraceError("Can't process gifting data info as it's NULL!");
				return;
			}
			
			Trace.TraceInformation("Received gift info: " + giftingDataInfo.ToString());
			currentGiftData = giftingDataInfo;
			if (GiftingEnabled) {
				EventController.TriggerEvent("GiftingFlowStart", giftingDataInfo);
				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Meta/PurchaseAndGift/SendGiftDialog", delegate(Dialog d) {
					if (d != null) {
						SendGiftDialog dialog = d as SendGiftDialog;
						if (dialog != null) {
							// The field is read when loading finishes, not when the dialog was
							// requested, so a newer purchase arriving in between is the one the
							// dialog receives.
							dialog.GiftData = currentGiftData;
						}
						d.StartCoroutine(DialogManager.GetInstance().coLoadPlaceholdersForDialog(d.gameObject));
					}
				});
			}
		}
	}
}
