/*
 * A model strategy that adds nothing to the behaviour of AModelStrategy.
 */
namespace GameEngine2.ModelStrategies
{
    public class SymbolOrFreeSpinPickResponseModelStrategy : AModelStrategy
    {
    }
}
