/*
 * Two progress display modes with implicit values of zero and one.
 */
namespace DorveRo.Network.Models
{
    public enum ProgressIndicationType
    {
        A_Raw,
        B_Symbols
    }
}
