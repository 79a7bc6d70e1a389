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
	}
}
