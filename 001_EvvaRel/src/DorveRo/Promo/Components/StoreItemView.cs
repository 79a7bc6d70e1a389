/*
 * Pairs an IAP product with a buy callback. OnBuy ignores the pressed button and does nothing when
 * no callback was given.
 */
using System;
using UnityEngine;

namespace DorveRo.Promo.Components
{
	public class StoreItemView
	{
		public IapProduct Product { get; protected set; }
		Action<IapProduct> _buyCallback = null;

		public StoreItemView(IapProduct productDetail, Action<IapProduct> buyCallback)
		{
			Product = productDetail;
			_buyCallback = buyCallback;
		}

		public void OnBuy(BaseButton button)
		{
            if (_buyCallback != null)
                _buyCallback(Product);
		}

	}
}
