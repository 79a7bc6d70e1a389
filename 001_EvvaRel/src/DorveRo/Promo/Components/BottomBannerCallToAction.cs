namespace DorveRo.Promo.Components
{
	/// <summary>
	/// Where a bottom banner's button takes the player; the banner's action text names one of
	/// these (any case).
	/// </summary>
	public enum BottomBannerCallToAction
	{
		Game_Luxor,
		Game_Excalibur,
		Game_NewYorkNewYork,
		Game_FrontierFortune,
		Game_ReelChef,
		Game_Evmelor,
		Game_PiratesCove,
		Game_MonsterManiacs,
		Game_VALRALIN,
		Game_ChinaMystery,
		Rewards,
		Strip,
		Store
	}
}
