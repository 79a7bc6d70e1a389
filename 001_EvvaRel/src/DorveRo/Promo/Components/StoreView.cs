/*
 * Switches a store view between its normal art, a default placeholder look and an icon-only look.
 * It does this by enabling or disabling renderers found through the inherited name index, leaving
 * the GameObjects themselves active. Setting IsDefault or IsDisplayingOnlyIcon applies the change
 * at once. Both setters walk _internalObjects, so they rely on Awake or a lookup having filled it.
 */
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Promo.Utils;

namespace DorveRo.Promo.Components
{
	public class StoreView : PromoViewComponent
	{
		bool _isDefault = false;
		bool _isDisplayingOnlyIcon = false;
		public bool IsDefault
		{
			get { return _isDefault; }
			set
			{
				_isDefault = value;
				ToggleDefaultIcon();
			}
		}

		public bool IsDisplayingOnlyIcon
		{
			get { return _isDisplayingOnlyIcon; }
			set
			{
				_isDisplayingOnlyIcon = value;
				ToggleAllButButton();
			}
		}

		private void ToggleDefaultIcon()
		{
			foreach (KeyValuePair<string, GameObject> entry in _internalObjects)
			{
				var name = entry.Key;
				// For IsDefault = true, a "DefaultIcon" sprite is enabled and an "IconPlacement"
				// sprite disabled; false reverses this. A name containing both words follows the
				// Default rule.
				bool isPlacerHolder = name.Contains("Default") || name.Contains("Placement");

				if (isPlacerHolder)
				{
					//SET TO ACTUAL CHILD COMPONENT SO AS TO TOGGLE ACTIVE STATE AND NOT the GAMEOBJECT
					var spriteRenderer = entry.Value.GetComponent<SpriteRenderer>();
					spriteRenderer.enabled = name.Contains("Default") ? _isDefault : !_isDefault;
				}
				else
				{
					var gameObject = entry.Value;


					//THE TREATMENT DOES NOT TURN THE CHILD BUTTONS OFF LEAVE THOSE ALONE
					var isNotScalingButton = gameObject.GetComponent<ScalingButton>() == null;
					// Only direct children of the view are handled, and each handles its whole
					// subtree of renderers, so nested objects are not toggled twice. ScalingButton
					// children are left as they are.
					var isTopContainer = gameObject.transform.parent.gameObject == this.gameObject;

					if (isNotScalingButton && isTopContainer)
					{
						var renderers = gameObject.GetComponentsInChildren<Renderer>();
						var self = gameObject.GetComponent<Renderer>();

						for (int i = 0; i < renderers.Length; i++)
						{
							var render = renderers[i];
							render.enabled = !_isDefault;
						}

						if (self != null)
							self.enabled = !_isDefault;
					}
				}

			}
		}

		private void ToggleAllButButton()
		{
			foreach (KeyValuePair<string, GameObject> entry in _internalObjects)
			{
				var name = entry.Key;
				var gameObject = entry.Value;
				// Names containing "Icon" or "StoreBtn" keep their renderers; every other direct
				// child is hidden when only the icon should show.
				var isNotIcon = !name.Contains("Icon");
				var isNotButton = !name.Contains("StoreBtn");
				var isTopContainer = gameObject.transform.parent.gameObject == this.gameObject;

				if (isNotIcon && isNotButton && isTopContainer)
				{
					var renderers = gameObject.GetComponentsInChildren<Renderer>();
					var self = gameObject.GetComponent<Renderer>();

					for (int i = 0; i < renderers.Length; i++)
					{
						var render = renderers[i];
						render.enabled = !_isDisplayingOnlyIcon;
					}

					if (self != null)
						self.enabled = !_isDisplayingOnlyIcon;
				}
			}

		}

	}
}
