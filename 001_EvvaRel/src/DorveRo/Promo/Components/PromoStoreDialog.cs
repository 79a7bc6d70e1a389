/*
 * Builds and shows a promotional store dialog from the PromoStoreController passed to Init, which
 * must run before Show because almost every step reads _controller. Show registers the dialog with
 * the controller's dialog list and runs StartUpLogic. StartUpLogic picks the "New" or "Old" layout
 * depending on the FullScreenStore test, finds the base and effect nodes, sets the subtitle and
 * starts the base dialog. Item contents are built either straight away, when not animating in, or
 * inside coAnimateIn before the animation plays. Release destroys the item views and then the
 * dialog itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Ninject;
using UnityEngine;

using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.Network;
using DorveRo.Promo.Controllers;
using DorveRo.Promo.ObjectAdapters;
using DorveRo.Promo.Utils;
using DorveRo.Promo.Factories;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace DorveRo.Promo.Components
{
	public class PromoStoreDialog : APromoStoreDialog, IPromoObject
	{
		/// <summary>
		/// Set only by Init; GetController, SetStoreText, ApplyStoreTreatment and Show all read it.
		/// </summary>
		private PromoStoreController _controller;
		private GameObject _storeEffectBase;

		/// <summary>
		/// Root of the chosen layout, whose children include ItemList, SaleText and
		/// StoreEffectPlacement.
		/// </summary>
		protected Transform BaseTransform { get; set; }

		public override void Init(PromoStoreController controller)
		{
			_controller = controller;
		}

		private void StartUpLogic()
		{
			string baseType = "Base";

			// If the chosen layout child is missing, baseType stays "Base" and the lookup below
			// uses the plain name.
			if (GameManager.GetInstance().isTestActive("FullScreenStore", "On", true))
			{
				GameObject core = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "New");


				if (core != null)
				{
					core.SetActive(true);
					baseType = "New/Base";

				}
			}
			else
			{
				GameObject core = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "Old");

				if (core != null)
				{
					core.SetActive(true);
					baseType = "Old/Base";

				}
			}

			BaseTransform = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, baseType).transform;

			_storeEffectBase = GameObjectUtils.GetChildGameObjectByName(BaseTransform.gameObject, "StoreEffectPlacement");
			// Effects stay hidden until BuildDialogContents has filled the list, then
			// ToggleEffects(true) shows them.
			ToggleEffects(false);

			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_miscl_cha_ching);

			//RESETS STORE TEXT TO SPECIFIED DATA OBJECT OR BACK TO DEFAULT
			SetStoreText();

			//WE USE THIS SO WE CAN START UP WHILE WAITING FOR DATA SO IF A SMOOTH POPUP IS NEEDED INSTEAD
			base.Start();
			// When animating in, coAnimateIn does the build instead, so contents are built only
			// once on either path.
			if (!shouldAnimateIn)
			{
				StartCoroutine(coBuildWhenProductsReady(BuildDialogContents));
			}

		}

		private void BuildDialogContents()
		{
			BaseTransform.gameObject.SetActive(true);
			ApplyStoreTreatment();
			ToggleEffects(true);
		}

		private void ApplyStoreTreatment()
		{
			// Runs when the dialog is dismissed: it drops persistence for the controller's bundle,
			// but never for an empty name or the shared "main" bundle.
			Action _dialogHide = () =>
			{
				string bundle = _controller.GetBundleName();
				if (!string.IsNullOrEmpty(bundle) && bundle != "main")
				{
					AssetBundleManager.GetInstance().SetBundleRefPersistence(_controller.GetBundleName(), false);
				}
			};
			SetDismissedCallback(_dialogHide);

			//GET ITEM LIST
			var itemLists = BaseTransform.Find("ItemList");
			// Items are parented under ItemList; ClearDialogContents later destroys exactly these
			// children.
			var itemList = itemLists.gameObject;

			// create buttons
			var buttons = CreateStoreItemButtonDelegates();

			// The single handler from CreateStoreItemButtonDelegates is passed with the
			// controller's model and sprites; purchases go to _controller.PurchaseCredits.
			DorveRo.Promo.Factories.StoreItemViewFactory factory = new DorveRo.Promo.Factories.StoreItemViewFactory(_controller.FactoryModel, _controller.SpriteRefs, buttons);

			StoreListUtil.CreateItems(itemList, factory, _controller.Products, _controller.PurchaseCredits);

			//SETS BACKGROUND IMAGE
			ApplyCustomTheme();

		}

		List<Action<BaseButton>> CreateStoreItemButtonDelegates()
		{
			Action<BaseButton> handlerWheel = button =>
			{
				_controller.HandlePurchaseBonusWheelHelpButton(button);
			};

			//TO ADD MORE FOR INDIVIDUAL BUTTONS CALL THE CONTROLLER WITH A HANDLER DELEGATE
			List<Action<BaseButton>> handlers = new List<Action<BaseButton>> { handlerWheel };
			return handlers;
		}

		public void ApplyCustomTheme()
		{
			// With no controller or no StoreGroup, the prefab's own look is kept and only a
			// warning is traced.
			if (_controller != null && _controller.StoreGroup != null)
			{
				_controller.StoreGroup.apply(transform);
			}
			else
			{
				string storeWarning = string.Format("Could not find active group in promostore for bundle[{0}] -> using default store", _controller != null ? _controller.GetBundleName() : null);
				Trace.TraceWarning(storeWarning);
			}

		}

		private void SetStoreText()
		{
			var dialog = BaseTransform.FindChild("SaleText");
			var textMesh = dialog.GetComponent<tk2dTextMesh>();

			// With no store data or zero groups, the fixed "TODAY'S SPECIALS" text is shown.
			if (_controller.StoreData != null && _controller.StoreData.groups.Length > 0)
			{
				// Leanplum subtitles are shown as given; other subtitles are treated as keys for
				// Language.Get. Both are upper-cased.
				if (_controller.ViewModel.IsLeanplum)
				{
					tk2dTextMeshUtils.SetText(textMesh, _controller.StoreModel.SubtitleText.ToUpper());
				}
				else
				{
					tk2dTextMeshUtils.SetText(textMesh, Language.Get(_controller.StoreModel.SubtitleText).ToUpper());
				}

			}
			else
			{
				tk2dTextMeshUtils.SetText(textMesh, "TODAY'S SPECIALS");
			}


		}

		protected void ToggleEffects(bool value)
		{
			// Unity's bool test on a GameObject is false when it is null or destroyed, so a layout
			// without the placement is skipped.
			if (_storeEffectBase)
			{
				_storeEffectBase.SetActive(value);
			}

		}

		private void ClearDialogContents()
		{
			BaseTransform.gameObject.SetActive(false);

			// Children are destroyed before the dialog; Unity's Destroy takes effect at the end of
			// the frame.
			foreach (Transform child in BaseTransform.Find("ItemList"))
			{
				Destroy(child.gameObject);
			}
			Destroy(gameObject);
		}

		/// <summary>
		/// Returning false makes controllers call Init on this dialog.
		/// </summary>
		public override bool TestableObject() { return false; }
		public override string Build() { return "BUILT"; }
		public override string Show()
		{
			_controller.Dialogs.AddDialog(gameObject);
			StartUpLogic();
			return "SHOWING";
		}
		public override string Hide()
		{
			// Hides at once without the outro, since shouldAnimateOut is cleared.
			gameObject.SetActive(false);
			shouldAnimateOut = false;
			return "HIDING";
		}
		public override string Refresh() { return "REFRESHING"; }

		public override string Release()
		{
			ClearDialogContents();
			return "RELEASING";
		}

		protected override IPromoController GetController()
		{
			return _controller != null ? _controller : null;
		}

		protected override IEnumerator coAnimateOut()
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic_V2_flourish);

			yield return StartCoroutine(Base_Dialog_coAnimateOut());
		}

		protected override IEnumerator coAnimateIn()
		{
			// Contents are built before the intro plays, so the items are visible while it
			// animates.
			yield return coBuildWhenProductsReady(BuildDialogContents);
			yield return StartCoroutine(Base_Dialog_coAnimateIn());
		}

		/// <summary>
		/// Kept empty so Unity's automatic Start does nothing; the base start-up runs only through
		/// Show and StartUpLogic.
		/// </summary>
		protected override void Start() { }
	}
}
