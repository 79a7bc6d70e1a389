// Stands in for the parts of the Unibill billing library that the project's Unibill files
// (002_DorveRo/src/Unibill) name: the purchasable item, the biller callback and the raw store
// interfaces. They are named as types only; nothing in the project implements or calls them, and
// the game bills through Unity IAP (stubs/UnityPurchasing).
namespace Unibill
{
	public class PurchasableItem
	{
	}
}

namespace Unibill.Impl
{
	public interface IBillingServiceCallback
	{
	}

	public class PostParameter
	{
	}

	public interface IRawGooglePlayInterface
	{
	}

	public interface IRawAmazonAppStoreBillingInterface
	{
	}

	public interface IStoreKitPlugin
	{
	}

	public interface IRawSamsungAppsBillingService
	{
	}
}
