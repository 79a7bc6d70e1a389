/*
 * Builds the scene object and view for one in-app purchase product. Create instantiates the item
 * prefab, wires the buy button, fills the credit texts and adds a decoration container, then sets
 * that container's 2XP badge, bonus wheel and burst visibility. The container added in
 * AddContainerTo decides which branch of SetupBonusWheelOr2XPOnContainer runs, because that method
 * looks the container up again by its clone name. Delegates passed to the constructor are wrapped
 * once, and the first is attached to every bonus wheel button.
 */
using System;
using System.Collections.Generic;
using DorveRo.DI.Utils;
using DorveRo.Network;
using DorveRo.Promo.Components;
using UnityEngine;

namespace DorveRo.Promo.Factories
{
	public class StoreItemViewFactory
	{
		/// <summary>
		/// Used as an index into _buttonDelegates: PURCHASE_BONUS_WHEEL_HELP is 0, so the first
		/// constructor delegate serves the bonus wheel button.
		/// </summary>
		enum ButtonDelegate
		{
			PURCHASE_BONUS_WHEEL_HELP,
			NONE = -1
		}


		SpriteDataReferences _spriteDataRefs;
		ViewModels.ItemFactoryModel _factoryModel;
		/// <summary>
		/// Stays null when the constructor receives no delegate list, and SetupPBWCallback then
		/// attaches nothing.
		/// </summary>
		List<BaseButton.ButtonHandlerDelegate> _buttonDelegates;
		/// <summary>
		/// When true, GetDecorationType returns NONE, so every product gets the basic container
		/// whatever its own decoration type.
		/// </summary>
		bool _basicContainersOnly;

		public StoreItemViewFactory(ViewModels.ItemFactoryModel model,
		                            SpriteDataReferences spriteRefs,
		                            List<Action<BaseButton>> buttonDelegates)
		{
			_factoryModel = model;
			_spriteDataRefs = spriteRefs;

			if (buttonDelegates != null)
			{
				SetUpButtonDelegates(buttonDelegates);
			}
		}

		public bool UseBasicContainers
		{
			get
			{
				return _basicContainersOnly;
			}
			set
			{
				_basicContainersOnly = value;
			}
		}

		/// <summary>
		/// The steps run in this order because the container must already be a child of the item
		/// before the 2XP and bonus wheel setup searches the item's children for it.
		/// </summary>
		public KeyValuePair<StoreItemView, GameObject> Create(Transform parent, IapProduct product, Action<IapProduct> buyCallback)
		{
			GameObject itemObj = SpriteCollectionRefUtil.InstantiateWithPlaceholders(_factoryModel.StoreItemPrefab, 
			                                                                         _spriteDataRefs);
			StoreItemView storeItem = new StoreItemView(product, buyCallback);

			itemObj.transform.parent = parent;

			// The button gets the view's OnBuy rather than buyCallback directly, and its Tag holds
			// the product.
			SetupBuyButton(itemObj, storeItem.Product, storeItem.OnBuy);
			SetupDetails(itemObj, storeItem.Product);
			AddContainerTo(itemObj, storeItem.Product);
			SetupBonusWheelOr2XPOnContainer(itemObj, storeItem.Product);
			return new KeyValuePair<StoreItemView, GameObject>(storeItem, itemObj);
		}
		
		void SetupBuyButton(GameObject item, IapProduct product, BaseButton.ButtonHandlerDelegate onBuy)
		{
			// Expects a BuyButton child carrying a ScalingButton, which in turn has a Text child
			// carrying a tk2dTextMesh.
			ScalingButton button_Buy = GameObjectUtils.GetChildGameObjectByName(item, "BuyButton").GetComponent<ScalingButton>();
			tk2dTextMesh price = GameObjectUtils.GetChildGameObjectByName(button_Buy.gameObject, "Text").GetComponent<tk2dTextMesh>();

			// Set Price and Button Delegate
			tk2dTextMeshUtils.SetText (price, product.FormattedPrice);
			button_Buy.ButtonPressedEvent += onBuy;
			button_Buy.Tag = product;
		}
		
		void SetupDetails(GameObject item, IapProduct product)
		{
			tk2dTextMesh baseCredits = GameObjectUtils.GetChildGameObjectByName(item, "BaseCredits").GetComponent<tk2dTextMesh>();
			tk2dTextMesh bonusCreditsPercent = GameObjectUtils.GetChildGameObjectByName(item, "BonusCreditsPercent").GetComponent<tk2dTextMesh>();
			tk2dTextMesh creditsTotal = GameObjectUtils.GetChildGameObjectByName(item, "CreditsTotal").GetComponent<tk2dTextMesh>();
			
			// Credit counts use comma grouping, while the bonus percentage uses the SHORT format
			// with a percent sign appended.
			tk2dTextMeshUtils.SetText (baseCredits, NumberFormatter.FormatNumber(product.BaseCredits, NumberFormatter.FORMATTING.COMMAS_ONLY, 2));
			tk2dTextMeshUtils.SetText (bonusCreditsPercent, NumberFormatter.FormatNumber(product.BonusCreditsPercent, NumberFormatter.FORMATTING.SHORT, 2) + "%");
			tk2dTextMeshUtils.SetText (creditsTotal, NumberFormatter.FormatNumber(product.CreditsTotal, NumberFormatter.FORMATTING.COMMAS_ONLY, 2));
		}
		
		GameObject AddContainerTo(GameObject item, IapProduct product)
		{
			GameObject containerObj;
			
			// BEST_VALUE and MOST_POPULAR get their own prefabs; every other type, including NONE,
			// falls to the basic container.
			IapProductDecorationTypes decoType = GetDecorationType(product);
			
			switch (decoType)
			{
			case IapProductDecorationTypes.BEST_VALUE:
				containerObj = SpriteCollectionRefUtil.InstantiateWithPlaceholders(_factoryModel.BestValueContainerPrefab,
				                                                                   _spriteDataRefs);			
				break;
			case IapProductDecorationTypes.MOST_POPULAR:
				containerObj = SpriteCollectionRefUtil.InstantiateWithPlaceholders(_factoryModel.MostPopularContainerPrefab,
				                                                                   _spriteDataRefs);			
				break;
			default:
				containerObj = SpriteCollectionRefUtil.InstantiateWithPlaceholders(_factoryModel.BasicContainerPrefab,
				                                                                   _spriteDataRefs);
				break;
			}
			
			containerObj.transform.parent = item.transform;
			// The container sits 20 units along the item's local x axis at unit scale.
			containerObj.transform.localPosition = new Vector3(20, 0f, 0f);
			containerObj.transform.localScale = Vector3.one;
			
			// return container gameObject instance
			return containerObj;
		}
		
		/// <summary>
		/// Branches are tried in order, basic, best value, then most popular, by the clone name of
		/// the added container; if none is found, nothing changes. A product counts as 2XP whenever
		/// its ExperienceMultiplierDuration is non-zero, and 2XP takes priority over SpinEnabled.
		/// </summary>
		void SetupBonusWheelOr2XPOnContainer(GameObject item, IapProduct product)
		{
			Transform container;
			
			bool is2XP = product.ExperienceMultiplierDuration != TimeSpan.Zero;

			// found the currently enum ordered containers
			if ((container = item.transform.Find("BasicContainer(Clone)")) != null)
			{
				Transform burst = container.transform.Find("Burst");
				Transform bonusWheel = container.transform.Find("Burst/BonusWheel");
				Transform tfm2XP = container.transform.Find("2XP");
				
				// All three children must exist; otherwise the container stays as instantiated,
				// and the message is logged as an error in the editor and as a warning elsewhere.
				if (burst != null && bonusWheel != null && tfm2XP != null)
				{
					Setup2xpButton(tfm2XP.gameObject);
					
					// The basic container's burst mesh renderer ends up off on every path below.
					ToggleBurstMesh(burst.gameObject, false);
					tfm2XP.gameObject.SetActive(false);						// Hide the 2XP badge

					if (bonusWheel != null)
					{
						bonusWheel.gameObject.SetActive(false);
					}

					// Result: a 2XP product shows only the badge, otherwise a SpinEnabled product
					// shows only the wheel, and with neither both stay hidden.
					if (is2XP)
					{
						ToggleBurstMesh(burst.gameObject, false);
						tfm2XP.gameObject.SetActive(is2XP);					// Show the 2XP badge
						if (bonusWheel != null)
						{
							bonusWheel.gameObject.SetActive(false);				// Hide the Bonus Wheel
							ToggleBurstMesh(burst.gameObject, false);
						}
					}
					else if (product.SpinEnabled)
					{
						bonusWheel.gameObject.SetActive(true);				// Show the Bonus Wheel
						ToggleBurstMesh(burst.gameObject, false);
						tfm2XP.gameObject.SetActive(false);					// Hide the 2XP badge
					}

					// The wheel callback is attached even when the wheel stays hidden.
					SetupPBWCallback(bonusWheel.gameObject);
				}
				else
				{
					string message = string.Format("There was an error setting up 2XP or BonusWheel on the Store Item Container\n" +
					                              "Try rebuilding the local asset bundles");
					if (Application.isEditor)
					{
						System.Diagnostics.Trace.TraceError(message);
					}
					else
					{
						System.Diagnostics.Trace.TraceWarning(message);
					}
				}
			}
			// found the currently enum ordered containers
			else if ((container = item.transform.Find("BestValueContainer(Clone)")) != null)
			{
				Transform bonusWheel = container.transform.Find("Burst/BonusWheel");
				Transform bestMeshText = container.transform.Find("Burst/BestText");
				Transform valueMeshText = container.transform.Find("Burst/ValueText");
				Transform tfm2XP = container.transform.Find("2XP");
				
				if (tfm2XP != null && valueMeshText != null && bestMeshText != null && bonusWheel != null)
				{
					Setup2xpButton(tfm2XP.gameObject);
					
					if (bonusWheel != null)
					{
						bonusWheel.gameObject.SetActive(false);				// Hide the Bonus Wheel
					}
					
					// Trace for a non-2XP spin product: these lines first show the banner texts
					// and burst, then the block below hides them and shows only the wheel. For 2XP
					// only the badge shows; with neither, the texts and burst mesh stay visible.
					bestMeshText.gameObject.SetActive(!is2XP);				// Hide the Best Value banner mesh
					valueMeshText.gameObject.SetActive(!is2XP);				// Hide the Value banner mesh
					tfm2XP.gameObject.SetActive(is2XP);						// Show the 2XP badge
					ToggleBurstMesh(bonusWheel.parent.gameObject, !is2XP);

					if (!is2XP && product.SpinEnabled)
					{
						bonusWheel.gameObject.SetActive(true);				// Show the Bonus Wheel
						bestMeshText.gameObject.SetActive(false);			// Hide the Best Value banner mesh
						valueMeshText.gameObject.SetActive(false);			// Hide the Value banner mesh
						tfm2XP.gameObject.SetActive(false);					// Hide the 2XP badge
						ToggleBurstMesh(bonusWheel.parent.gameObject, false);			// Hide the Burst Mesh
					}
					SetupPBWCallback(bonusWheel.gameObject);
				}
				else
				{
					string message = string.Format("There was an error setting up 2XP or BonusWheel on the Store Item Container\n" +
					                               "Try rebuilding the local asset bundles");
					if (Application.isEditor)
					{
						System.Diagnostics.Trace.TraceError(message);
					}
					else
					{
						System.Diagnostics.Trace.TraceWarning(message);
					}
				}
			}
			// found the currently enum ordered containers
			else if ((container = item.transform.Find("MostPopularContainer(Clone)")) != null)
			{
				Transform bonusWheel = container.transform.Find("Burst/BonusWheel");
				Transform mostMeshText = container.transform.Find("Burst/MostText");
				Transform popularMeshText = container.transform.Find("Burst/PopularText");
				Transform tfm2XP = container.transform.Find("2XP");
				
				if (tfm2XP != null && popularMeshText != null && mostMeshText != null && bonusWheel != null)
				{
					Setup2xpButton(tfm2XP.gameObject);
					
					if (bonusWheel != null)
					{
						bonusWheel.gameObject.SetActive(false);				// Hide the Bonus Wheel
					}
					
					// Same visibility rules as the best value container, with the Most and Popular
					// texts in place of Best and Value.
					mostMeshText.gameObject.SetActive(!is2XP);				// Hide the Most Popular banner mesh
					popularMeshText.gameObject.SetActive(!is2XP);			// Hide the Popular banner mesh
					tfm2XP.gameObject.SetActive(is2XP);						// Show the 2XP badge
					ToggleBurstMesh(bonusWheel.parent.gameObject, !is2XP);
					
					if (!is2XP && product.SpinEnabled)
					{
						bonusWheel.gameObject.SetActive(true);				// Show the Bonus Wheel
						mostMeshText.gameObject.SetActive(false);			// Hide the Most Popular banner mesh
						popularMeshText.gameObject.SetActive(false);		// Hide the Popular banner mesh
						tfm2XP.gameObject.SetActive(false);					// Hide the 2XP badge
						ToggleBurstMesh(bonusWheel.parent.gameObject, false);	
					}
					SetupPBWCallback(bonusWheel.gameObject);
				}
				else
				{
					string message = string.Format("There was an error setting up 2XP or BonusWheel on the Store Item Container\n" +
					                               "Try rebuilding the local asset bundles");
					
					if (Application.isEditor)
					{
						System.Diagnostics.Trace.TraceError(message);
					}
					else
					{
						System.Diagnostics.Trace.TraceWarning(message);
					}
				}
			}
		}

		/// <summary>
		/// Every 2XP badge raises the shared double-XP event with the tag "StoreItem"; the badge
		/// must carry a ScalingButton.
		/// </summary>
		void Setup2xpButton(GameObject icon)
		{
			if (icon != null)
			{
				ScalingButton btn = icon.GetComponent<ScalingButton>();
				btn.ButtonPressedEvent += EventManager.OnDoubleXPButtonPressed;
				btn.Tag = "StoreItem";
			}
		}

		/// <summary>
		/// The object is activated if it is not active in the hierarchy, but only the
		/// MeshRenderer's enabled flag carries the toggle, so child objects such as the wheel or
		/// texts keep their own state.
		/// </summary>
		void ToggleBurstMesh(GameObject burst, bool enable)
		{
			if (!burst.activeInHierarchy)
			{
				burst.SetActive(true);				
			}

			MeshRenderer render = burst.GetComponent<MeshRenderer>();

			if (render != null)
			{
				render.enabled = enable;
			}
		}
		
		/// <summary>
		/// Wraps each Action&lt;BaseButton&gt; through its Invoke and keeps list order, so the
		/// ButtonDelegate values index the matching callback.
		/// </summary>
		void SetUpButtonDelegates(List<Action<BaseButton>> delegates)
		{
			_buttonDelegates = new List<BaseButton.ButtonHandlerDelegate>();

			for (int i = 0; i < delegates.Count; i++)
			{
				BaseButton.ButtonHandlerDelegate del = new BaseButton.ButtonHandlerDelegate(delegates[i].Invoke);
				_buttonDelegates.Add(del);
			}
		}

		void SetupPBWCallback(GameObject bonusWheel)
		{
			// Takes the first ScalingButton found on the wheel or its children; with no button or
			// no delegates, nothing is attached.
			ScalingButton btn = bonusWheel.GetComponentInChildren<ScalingButton>();

			if (btn != null &&
			    _buttonDelegates != null &&
			    _buttonDelegates.Count > 0)
			{
				btn.ButtonPressedEvent += _buttonDelegates[(int)ButtonDelegate.PURCHASE_BONUS_WHEEL_HELP];
			}
		}

		IapProductDecorationTypes GetDecorationType(IapProduct product)
		{
			IapProductDecorationTypes type;

			if (_basicContainersOnly)
			{
				type = IapProductDecorationTypes.NONE;
			}
			else
			{
				type = product.DecorationType;
			}
			return type;
		}
	}
}
