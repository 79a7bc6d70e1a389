/*
 * Quest kinds with fixed codes: single, repeatable and adventure.
 */
namespace DorveRo.Network.Models
{
	public enum PlayerQuestType
	{
		Single = 0,
		Repeatable = 1,
		Adventure = 2
	}
}
