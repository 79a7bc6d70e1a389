namespace DorveRo.Network
{
    /// <summary>
    /// A server reply that carries the common part (balances, level, quests, jackpots) beside its
    /// own data.
    /// </summary>
    public interface IModelWithCommon
    {
        Models.Common Common { get; }
    }
}
