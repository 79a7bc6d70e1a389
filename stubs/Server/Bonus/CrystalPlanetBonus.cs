// Stands in for the game server's CrystalPlanet rounds (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.CrystalPlanet. A paid spin with three or more BONUS on a line offers three of the five
// planets (DigBonusPlanetChoiceTriggered); ChoosePlanet {PlanetID} draws that planet's dig (DigGameBonusDTO): ten
// finds, each chips (the line bet times 5-40) or a crystal worth free spins (Crystal1-Crystal6: 1-6), which the client
// reveals in order. DigGameAdvance {Picks, Clear} moves the picks into the priors; the clearing one pays the chips
// drawn (MoneyLeft, whatever the client claims) and awards the crystals' free spins (PossibleFreeSpinsTriggered). The
// state sends the dig in play in MidGame's InBonus; the reel-spin event carries every spin's accumulated symbols.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public sealed class CrystalPlanetBonus : BonusGame
	{
		const int Planets = 5, Offered = 3, Finds = 10, Crystals = 6;

		sealed class Dig
		{
			public int[] Choices;
			public int Planet;
			public long Total;
			public List<object> Futures = new List<object>(), Priors = new List<object>();
			public long MoneyLeft;
			public int FreeSpins;
		}

		public override string[] Games { get { return new[] { "crystalplanet" }; } }

		public override string[] Actions { get { return new[] { "ChoosePlanet", "DigGameAdvance" }; } }

		public override string[] EventLists { get { return new[] { "AccumulatedSymbols", "DigBonusPlanetChoiceTriggered", "SectorBonusTriggered" }; } }

		public override bool ScatterFreeSpins { get { return false; } }

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			if (spin.Free) return;
			int symbols = spin.Window().Sum(reel => reel.Count(s => s == GameRoutes.Bonus));
			spin.Event["AccumulatedSymbols"] = new[] { symbols };
			if (spin.BonusLines == 0 || HeldRounds.Of<Dig>(spin.Play) != null || spin.Play.FreeSpinsRemaining > 0) return;
			var random = spin.World.Random;
			var dig = new Dig { Choices = Enumerable.Range(1, Planets).OrderBy(_ => random.Next()).Take(Offered).OrderBy(p => p).ToArray(), Total = spin.Total };
			HeldRounds.Start(spin.Play, dig);
			spin.Event["DigBonusPlanetChoiceTriggered"] = new[] { dig.Choices };
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			if (Array.IndexOf(Actions, action) < 0) return null;
			var dig = HeldRounds.Of<Dig>(play);
			if (dig == null) return Response.Error(400, "No dig bonus in play for " + g.Id);
			var a = r.Account;
			if (action == "ChoosePlanet")
			{
				int planet = r.Field("PlanetID") == null ? 0 : (int)r.Field("PlanetID");
				if (dig.Planet != 0 || !dig.Choices.Contains(planet)) return Response.Error(400, "Planet " + planet + " is not offered");
				dig.Planet = planet;
				var random = world.Random;
				long lineBet = dig.Total / g.Lines;
				for (int i = 0; i < Finds; i++)
				{
					if (random.Next(4) == 0)
					{
						int crystal = 1 + random.Next(Crystals);
						dig.FreeSpins += crystal;
						dig.Futures.Add(new { Chips = new long[0], Crystal = new[] { "Crystal" + crystal }, Cry = new[] { new { Name = "Crystal" + crystal, FS = crystal } } });
					}
					else
					{
						long chips = lineBet * 5 * (1 + random.Next(8));
						dig.MoneyLeft += chips;
						dig.Futures.Add(new { Chips = new[] { chips }, Crystal = new string[0], Cry = new object[0] });
					}
				}
				return Response.Json(new { DigGame = DigGame(dig) });
			}
			if (dig.Planet == 0) return Response.Error(400, "No planet chosen");
			var picks = r.Field("Picks") as JArray;
			foreach (var pick in (picks ?? new JArray()).Take(dig.Futures.Count))
			{
				var find = JObject.FromObject(dig.Futures[0]);
				find["PickID"] = pick;
				dig.Priors.Add(find);
				dig.Futures.RemoveAt(0);
			}
			var clear = r.Field("Clear");
			if (clear == null || clear.Type != JTokenType.Boolean || !(bool)clear) return Response.Json(new { Common = world.Common(a), PossibleFreeSpinsTriggered = new object[0] });
			HeldRounds.End(play);
			world.Change(a, Reason.SlotsGamePlay, dig.MoneyLeft);
			var spins = dig.FreeSpins > 0 ? new[] { BonusGames.AwardFreeSpins(play, g, dig.Total, dig.FreeSpins) } : new object[0];
			return Response.Json(new { Common = world.Common(a), PossibleFreeSpinsTriggered = spins });
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			var dig = HeldRounds.Of<Dig>(play);
			var chosen = dig == null || dig.Planet == 0 ? new object[0] : new object[] { new { PlanetID = dig.Planet, FreeSpinState = new object[0], DigBonusInProgress = new[] { DigGame(dig) } } };
			state["MidGame"] = new[]
			{
				new
				{
					SymbolCount = new[] { 0 },
					InBonus = dig == null ? new object[0] : new object[] { new { PossiblePlanetChoices = new[] { dig.Choices }, OnPlanetChosen = chosen } },
					PlanetIDToCrystalToCount = new Dictionary<int, Dictionary<string, int>>(),
				},
			};
		}

		static object DigGame(Dig dig) { return new { Futures = dig.Futures.ToArray(), Priors = dig.Priors.ToArray(), dig.MoneyLeft }; }
	}
}
