/*
 * Wraps one optional adventure state; the reference stays null until assigned.
 */
namespace DorveRo.Network.Models
{
    public class AdventureStartupDTO
    {
        public AdventureStartupDTO() { }

        public AdventureStateDTO PossibleAdventureState { get; set; }
    }
}
