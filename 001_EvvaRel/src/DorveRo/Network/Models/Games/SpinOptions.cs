namespace DorveRo.Network.Models.Games
{
	/// <summary>
	/// Values of a spin request's SO list. A free spin sends FreeSpin (2), as every game's free-spin
	/// request does; a paid spin sends an empty list.
	/// </summary>
	public enum SpinOptions
	{
		FreeSpin = 2
	}
}
