/*
 * Quest states numbered implicitly from zero, with Eligible as the default.
 */
namespace DorveRo.Network.Models
{
    public enum QuestState
    {
        Eligible,
        Active,
        Abandoned,
        Declined,
        Completed,
        Expired
    }
}
