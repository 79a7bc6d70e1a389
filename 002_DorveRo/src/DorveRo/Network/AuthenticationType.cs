namespace DorveRo.Network
{
	public enum AuthenticationType
	{
		/// <summary>
		/// None is 0, the default for an unset value.
		/// </summary>
		None,
		Device,
		Email,
		Facebook,
		/// <summary>
		/// Tokenized authentication using cookie
		/// </summary>
		Token
	}
}
