using System.Collections.Generic;
using DorveRo.Network.Models;

namespace GameEngine2
{
    /// <summary>
    /// The player and unlock data a GE2 game reads (IMetaInfo), taken from the app's managers:
    /// level and coins from PlayerProgressManager, unlocks and promo tests from GameManager, the
    /// view from the main controller's sub view.
    /// </summary>
    public class GE2MetaData : IMetaInfo
    {
        public int getPlayerLevel()
        {
            return PlayerProgressManager.GetInstance().currentLevel;
        }

        public decimal getPlayerCoins()
        {
            return PlayerProgressManager.GetInstance().creditsBalance;
        }

        public List<MetaInfoUnlock> getAutoSpinUnlocks()
        {
            return ToMetaInfoUnlocks(GameManager.GetInstance().GetAutoSpinUnlocks());
        }

        public List<MetaInfoUnlock> GetLineBetUnlocks()
        {
            return ToMetaInfoUnlocks(GameManager.GetInstance().GetLineBetUnlocks());
        }

        public bool GetPromoGroupActive(string promoId, string promoGroup)
        {
            return GameManager.GetInstance().isTestActive(promoId, promoGroup);
        }

        public IGenericView getGenericView()
        {
            return ViewManager.GetInstance().GetMainController().GetSubview() as IGenericView;
        }

        /// <summary>
        /// Pairs each unlock level with the value at the same index; null when there is no list.
        /// </summary>
        private static List<MetaInfoUnlock> ToMetaInfoUnlocks(Unlockables.Unlockable<int> unlockable)
        {
            if (unlockable == null || unlockable.LevelsUnlocked == null || unlockable.Values == null)
            {
                return null;
            }

            var unlocks = new List<MetaInfoUnlock>();
            for (int i = 0; i < unlockable.LevelsUnlocked.Count && i < unlockable.Values.Count; i++)
            {
                unlocks.Add(new MetaInfoUnlock(unlockable.LevelsUnlocked[i], unlockable.Values[i]));
            }
            return unlocks;
        }
    }
}
