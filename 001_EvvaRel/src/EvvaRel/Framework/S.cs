namespace EvvaRel.Framework
{
	/// <summary>
	/// Names the games and the server use for the same thing: a game's id (its bundle is found by
	/// it) and the reel symbols as the server's symbol table spells them.
	/// </summary>
	public static class S
	{
		public static class Names
		{
			public static class Games
			{
				public const string Glee = "Glee";
			}

			public static class Bundles
			{
				public const string Main = "main";
			}

			public static class Symbols
			{
				public const string AceClub = "AceClub";
				public const string AceDiamond = "AceDiamond";
				public const string AceHeart = "AceHeart";
				public const string AceSpade = "AceSpade";
				public const string Aramis = "Aramis";
				public const string Athos = "Athos";
				public const string Bonus1 = "Bonus1";
				public const string Bonus2 = "Bonus2";
				public const string Bonus3 = "Bonus3";
				public const string JackClub = "JackClub";
				public const string JackDiamond = "JackDiamond";
				public const string JackHeart = "JackHeart";
				public const string JackSpade = "JackSpade";
				public const string KingClub = "KingClub";
				public const string KingDiamond = "KingDiamond";
				public const string KingHeart = "KingHeart";
				public const string KingSpade = "KingSpade";
				public const string Logo = "Logo";
				public const string Porthos = "Porthos";
				public const string QueenClub = "QueenClub";
				public const string QueenDiamond = "QueenDiamond";
				public const string QueenHeart = "QueenHeart";
				public const string QueenSpade = "QueenSpade";
				public const string TenClub = "TenClub";
				public const string TenDiamond = "TenDiamond";
				public const string TenHeart = "TenHeart";
				public const string TenSpade = "TenSpade";
				public const string Wild = "Wild";
			}
		}
	}
}
