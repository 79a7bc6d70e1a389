/*
 * Declares one operation: claiming a chip award by its ID, optionally playing a sound.
 */
namespace DorveRo.DI.Utils
{
	public interface IEventManager
	{
		void ClaimChipID(long claimID, bool playSound = false);
	}
}
