/*
 * Read-only promo identity: promo, group and bundle IDs, a flag and an update time.
 */
namespace DorveRo.Promo.ViewModels
{
	public interface IPromoViewModel
	{
		string PromoID { get; }
		string GroupID { get; }
		string BundleID { get; }
		bool IsLeanplum { get; }
		float TimeUpdatedSinceStart { get; }
	}
}
