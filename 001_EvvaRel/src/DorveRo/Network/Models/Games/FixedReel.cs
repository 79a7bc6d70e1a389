namespace DorveRo.Network.Models.Games
{
	/// <summary>
	/// Fixed reel.
	/// </summary>
	public static class FixedReel
	{
		/// <summary>
		/// Paylines paying options with winnings fixed reel.
		/// </summary>
		public class PLWAFormPaylineWinnings
		{
			public PLWAEntry[] Entries
			{
				get;
				set;
			}
			
			/// <summary>
			/// Methods Parsed Line Winnings and Aux.
			/// </summary>
			public class PLWAEntry
			{
				public long[] PLW
				{
					get;
					set;
				}
				
				public AuxEntry[] AEs
				{
					get;
					set;
				}

				public class AuxEntry
				{
					public int M
					{
						get;
						set;
					}
					
					public int[] RIS
					{
						get;
						set;
					}
				}
			}
		}
	}
}
