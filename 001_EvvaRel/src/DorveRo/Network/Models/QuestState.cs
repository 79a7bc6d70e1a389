/*
 * Quest lifecycle states, numbered implicitly from Eligible at zero.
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
		Expired,
	}
}
