using System;
using System.Diagnostics;
using System.Collections.Generic;

using DorveRo.Network;
using DorveRo.Promo.Factories;

using UnityEngine;

namespace DorveRo.Promo.Components
{
	public class StoreListUtil
	{
		/// <summary>
		/// Negative so each later row sits lower: row 0 at y 0, row 2 at y -290.
		/// </summary>
		const float DEFAULT_ITEM_SPACING = -145.0f;

		/*
		 * Creates a set of promo items beginning at root and using the passed
		 * factory to create the items. Each item is offset down the Y axis by 
		 * a constant amount.
		 * 
		 */
		public static void CreateItems(GameObject root, StoreItemViewFactory factory, List<IapProduct> products, Action<IapProduct> buyCallback, Action onComplete = null)
		{
			// Counts only placed rows, so skipped products leave no gaps in the spacing.
			var i = 0;
			foreach (var productDetail in products)
			{
				if (productDetail == null)
				{
					Trace.TraceError("StoreItemList tried to iterate over a NULL product; skipping.");
					continue;
				}

				if (productDetail.ProductType != IapProductProductTypes.CREDITS)
				{
					continue;
				}

				var viewKVP = factory.Create(root.transform, productDetail, buyCallback);
				var go = viewKVP.Value;
				go.transform.localPosition = new Vector3(0, i * DEFAULT_ITEM_SPACING, 0);
				go.transform.localScale = Vector3.one;
				i++;
			}

			// Reapplies the theme to the dialog found in the scene, since new rows appear after
			// the theme was first set.
			PromoStoreDialog activeDialog = GameObject.FindObjectOfType<PromoStoreDialog>();

			if (activeDialog != null) activeDialog.ApplyCustomTheme();
		}
	}
}
