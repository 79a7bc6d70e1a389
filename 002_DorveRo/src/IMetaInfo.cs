/*
 * Read-only queries for player level, coins, unlock lists, promo group state and the generic view.
 */
using System.Collections.Generic;

public interface IMetaInfo
{
	int getPlayerLevel();
	decimal getPlayerCoins();
	List<MetaInfoUnlock> getAutoSpinUnlocks();
	List<MetaInfoUnlock> GetLineBetUnlocks();
	bool GetPromoGroupActive(string promoId, string promoGroup);
	IGenericView getGenericView();
}
