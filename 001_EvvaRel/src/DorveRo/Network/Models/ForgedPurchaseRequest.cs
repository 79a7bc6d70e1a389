/*
 * Carries a product id, an order id and the original purchase time as plain settable properties.
 */
using System;
using DorveRo.Network;
using DorveRo.Network.Models;

namespace DorveRo.Network.Models
{
	public class ForgedPurchaseRequest
	{
		public string ProductId
		{ 
			get;
			set;
		}

		public string OrderId
		{ 
			get;
			set;
		}

		public DateTime OriginalPurchaseDateTime
		{ 
			get;
			set;
		}
	}
}
