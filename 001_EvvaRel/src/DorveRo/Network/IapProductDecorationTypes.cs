namespace DorveRo.Network
{
	/// <summary>
	/// The explicit values are part of the data contract; renumbering them changes how stored or
	/// received numbers are read.
	/// </summary>
	public enum IapProductDecorationTypes
	{
		NONE = 0,
		MOST_POPULAR = 1,
		BEST_VALUE = 2,
		SPECIAL_EVENT = 3,
		FIRST_PAYER_NONMON = 4,
		FIRST_PAYER_LAPSEMON = 5,
		// Other names the callers use for the same values: the store counts the types up to
		// CREDITS_BONUS (as InsufficientFundsDialog counts those up to 3), and the single purchase
		// packs "sppdeco4"/"sppdeco5" are the first-payer products GetSinglePurchasePackProducts gives.
		Popular = MOST_POPULAR,
		Values = BEST_VALUE,
		CREDITS_BONUS = SPECIAL_EVENT,
		SINGLE_PURCHASE_PACK_4 = FIRST_PAYER_NONMON,
		SINGLE_PURCHASE_PACK_5 = FIRST_PAYER_LAPSEMON,
	}
}
