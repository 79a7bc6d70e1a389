/*
 * A model strategy that holds one settable Common object and does no processing of its own.
 */
using DorveRo.Network.Models;

namespace GameEngine2.ModelStrategies
{
    public class CommonModelStrategy : AModelStrategy
    {
        public Common Common { get; set; }
    }
}
