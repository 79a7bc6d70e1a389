using DorveRo.Network.Models;

namespace EvvaRel.Games.Generic
{
    /// <summary>
    /// The server's answer to a pick in a generic pick bonus; callers hand its Common on to the
    /// common events.
    /// </summary>
    public interface IPickResult
    {
        Common CommonValue { get; }
    }
}
