/*
 * Store state is either normal or promoting and is updated together with the store items.
 * StoreItemEntryModel serializes one entry's flags, base and final chips, lp and price.
 */
using System;

namespace DorveRo.Store
{
	public interface IStoreViewStateController
	{
		PromoStoreState PromoState { get; }
		void UpdatePromoState(PromoStoreState state, StoreObjectContainer storeItems);
	}

	public enum PromoStoreState
	{
		Normal = 0,
		Promoting = 1,
	}

	[Serializable]
	public struct StoreItemEntryModel
	{
		public bool doublxp;
		public bool vip;
		public bool pbw;
		public long finalChips;
		public long baseChips;
		public long lp;
		public float price;
	}
}
