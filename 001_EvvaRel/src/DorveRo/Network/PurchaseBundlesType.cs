/*
 * Purchase bundle categories; Normal is the default zero value.
 */
namespace DorveRo.Network
{
	public enum PurchaseBundlesType
	{
		Normal,
		StarterPack,
		All,
		ChipPackages
	}
}
