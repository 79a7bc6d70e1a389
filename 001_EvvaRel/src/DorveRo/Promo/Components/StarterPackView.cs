/*
 * Adds nothing to PromoViewComponent and uses its name index and IsActive as they are.
 */
namespace DorveRo.Promo.Components
{
    public class StarterPackView : PromoViewComponent
    {
    }
}
