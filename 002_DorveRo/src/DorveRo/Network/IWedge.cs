/*
 * Read-only contract for a wedge: its type as a string and a decimal value.
 */
namespace DorveRo.Network
{
    public interface IWedge
    {
        string WedgeType { get; }
        decimal Value { get; }
    }
}
