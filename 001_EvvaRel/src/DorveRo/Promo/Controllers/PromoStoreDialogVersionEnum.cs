/*
 * Promo store dialog variants, with Original as the zero default.
 */
namespace DorveRo.Promo.Controllers
{
	public enum PromoStoreDialogVersionEnum
	{
		Original = 0,
		V2a = 1,
		V2b = 2,
	}
}
