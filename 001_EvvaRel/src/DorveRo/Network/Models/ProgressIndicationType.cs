namespace DorveRo.Network.Models
{
	///<summary>
	///Defines whether the Scale used for slot wheels is on units of symbols or raw amount
	///</summary>
	public enum ProgressIndicationType
	{
		A_Raw,
		B_Symbols
	}
}
