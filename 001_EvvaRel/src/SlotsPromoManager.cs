/*
 * Extends the promo manager with two extra dialog models read from the parsed promo config.
 * GetInstance routes through the shared PromoManager.instance slot, so base and derived code see
 * one object. The ParsePromoData override first waits for the base parse to finish, then reads the
 * "BlackjackPromoDialog" and "GarvetraPromoDialog" lists into their models.
 */
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network;
public class SlotsPromoManager : PromoManager
{
	public BlackjackPromoDialogModel blackjackPromoDialogModel = null;
	public GarvetraPromoDialogModel garvetraPromoDialogModel = null;

	public static new SlotsPromoManager GetInstance()
	{
		// The new modifier hides the base GetInstance so callers get the SlotsPromoManager type.
		return Manager.GetInstance<SlotsPromoManager, PromoManager>(ref PromoManager.instance);
	}

	/// <summary>
	/// Loads the blackjack dialog urls.
	/// </summary>
	void loadBlackjackDialogUrls()
	{
		if (promoDataConfig != null && promoDataConfig.ContainsKey("BlackjackPromoDialog"))
		{
			// Each list item is parsed in turn and assigned, so when the list has several entries
			// the last one is kept; with the key absent, the field keeps its earlier value.
			foreach (object item in promoDataConfig["BlackjackPromoDialog"] as List<object>)
			{
				BlackjackPromoDialogModel testObj = new BlackjackPromoDialogModel();
				testObj.FromJson(item);
				blackjackPromoDialogModel = new BlackjackPromoDialogModel();
				blackjackPromoDialogModel = testObj;
			}
		}
	}
	
	/// <summary>
	/// Loads the garvetra dialog urls.
	/// </summary>
	void LoadGarvetraDialogUrls()
	{
		if (promoDataConfig != null && promoDataConfig.ContainsKey("GarvetraPromoDialog"))
		{
			foreach (object item in promoDataConfig["GarvetraPromoDialog"] as List<object>)
			{
				GarvetraPromoDialogModel testObj = new GarvetraPromoDialogModel();
				testObj.FromJson(item);
				garvetraPromoDialogModel = new GarvetraPromoDialogModel();
				garvetraPromoDialogModel = testObj;
			}
		}
	}

	/// <summary>
	/// Wraps the base coroutine in an ordinary method so the iterator below can reach the base
	/// implementation.
	/// </summary>
	IEnumerator Base_ParsePromoData()
	{
		return base.ParsePromoData();
	}

	/// <summary>
	/// Parses the promo data.
	/// </summary>
	/// <returns>The promo data.</returns>
	protected override IEnumerator ParsePromoData()
	{
		// Waiting here ensures promoDataConfig is filled before the two loaders read from it.
		yield return StartCoroutine(Base_ParsePromoData());
		loadBlackjackDialogUrls();
		LoadGarvetraDialogUrls();
	}
}
