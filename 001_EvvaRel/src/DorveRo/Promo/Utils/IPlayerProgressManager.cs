/*
 * Exposes the player's promo list through a getter-only property.
 */
using System.Collections.Generic;

namespace DorveRo.Promo.Utils
{
    public interface IPlayerProgressManager
    {
        List<DorveRo.Network.Models.Promo> promos { get; }
    }
}
