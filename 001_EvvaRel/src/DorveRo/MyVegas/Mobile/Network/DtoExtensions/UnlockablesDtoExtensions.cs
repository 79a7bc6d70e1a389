/*
 * Extension helpers answer level-based unlock questions about an Unlockables record. Each
 * Unlockable pairs a LevelsUnlocked list with a Values list, and the two are read by the same
 * position. IsAnyUnlockAtLevel combines the per-kind checks. The value and level lookups convert
 * between the two lists through that shared index.
 */
using DorveRo.Network.Models;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Network.DtoExtensions
{
    public static class UnlockablesDtoExtensions
    {
        public static bool IsAnyUnlockAtLevel(this Unlockables unlockables, int level)
        {
            // The checks short-circuit from left to right. The journey controller is asked about
            // the level only when it reports itself active, and both unlock lists go through
            // IsUnlockAtLevel, which tolerates null.
            return unlockables.Autospins.IsUnlockAtLevel(level) || unlockables.LineBets.IsUnlockAtLevel(level) ||
                unlockables.StripLevelUnlocked == level ||
                SlotsMetaControllers.GetInstance().JourneyController.isActive() && SlotsMetaControllers.GetInstance().JourneyController.isJourneyUnlockedAtLevel(level);
        }

        public static bool IsUnlockAtLevel<TValue>(this Unlockables.Unlockable<TValue> unlockable, int level)
        {
            if (unlockable == null)
            {
                return false;
            }

            return (unlockable.LevelsUnlocked.Contains(level));
        }

        public static bool IsUnlockBelowOrAtLevel<TValue>(this Unlockables.Unlockable<TValue> unlockable, int level)
        {
            if (unlockable == null)
            {
                return false;
            }

            // The first entry is taken as the unlock level, so an empty LevelsUnlocked throws. For
            // example, [5, 10] with level 7 gives true.
            int unlockLevel = unlockable.LevelsUnlocked[0];
            return (level >= unlockLevel);
        }

        public static TValue GetUnlockValueAtLevel<TValue>(this Unlockables.Unlockable<TValue> unlockable, int level)
        {
            if (unlockable.IsUnlockAtLevel(level))
            {
                // Example: LevelsUnlocked [5, 10], Values [25, 50] and level 10 give index 1,
                // which returns 50. A null unlockable fails the check above and falls through to
                // default.
                return unlockable.Values[unlockable.LevelsUnlocked.IndexOf(level)];
            }

            Debug.LogWarning("Check IsUnlockAtLevel() before calling GetUnlockValueAtLevel()!  There isn't an unlock of this value for passed in level: " + level);
            return default(TValue);
        }

        public static int GetUnlockLevelAtValue<TValue>(this Unlockables.Unlockable<TValue> unlockable, TValue value)
        {
            if (unlockable.Values.Contains(value))
            {
                return unlockable.LevelsUnlocked[unlockable.Values.IndexOf(value)];
            }

            // Returns -1 when the value is absent. If a value appears more than once, the first
            // matching position decides the level.
            return -1;
        }
    }
}
