// Stands in for the game server's Panda missile bonus (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.Panda: a line of three or more BONUS symbols starts it (MissileBonusTriggered, a
// MissileBonusDTO): three waves of six drops, each a bomb (type 0-2) worth a share of the total bet or, one drop in
// six, an empty freeze; MoneyRemaining is every bomb shot down, the consolation two total bets. missileadvance
// (MissileGameRequestDTO) advances the waves the client played and pays the money it claims, up to what they held
// or the consolation; the round ends once every wave is played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class PandaBonus : BonusGame
	{
		public override string[] Games { get { return new[] { "panda" }; } }
		public override string[] Actions { get { return new[] { "missileadvance" }; } }
		public override string[] EventLists { get { return new[] { "MissileBonusTriggered", "FreeSpinChoiceTriggered", "AccumulatedSymbols" }; } }

		const int Waves = 3, Drops = 6, Freeze = 3;

		sealed class Missile
		{
			/// <summary>Each wave's drops: {type, credits}, or none for a freeze.</summary>
			public List<decimal[][][]> Future = new List<decimal[][][]>(), Prior = new List<decimal[][][]>();
			public decimal Original, Consolation, MoneyRemaining;
		}

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			// A free spin's event (ReelSpinEventDTO_Free) carries no bonus round.
			if (spin.Free || spin.BonusLines == 0 || HeldRounds.Of<object>(spin.Play) != null) return;
			var random = spin.World.Random;
			var missile = new Missile { Original = 2 * spin.Total, Consolation = 2 * spin.Total };
			for (int wave = 0; wave < Waves; wave++)
				missile.Future.Add(Enumerable.Range(0, Drops).Select(_ =>
				{
					int type = random.Next(Drops) == 0 ? Freeze : random.Next(3);
					return type == Freeze ? new decimal[0][] : new[] { new decimal[] { type, spin.Total * (type + 1) / 4 } };
				}).ToArray());
			missile.MoneyRemaining = missile.Future.Sum(wave => wave.Sum(drop => drop.Sum(bomb => bomb[1])));
			HeldRounds.Start(spin.Play, missile);
			spin.Event["MissileBonusTriggered"] = new[] { Dto(missile) };
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			var missile = HeldRounds.Of<Missile>(play);
			if (action != "missileadvance") return null;
			if (missile == null) return Response.Error(400, "No missile bonus in play");
			int waves = r.Field("WavesToAdvance") == null ? 0 : (int)r.Field("WavesToAdvance");
			decimal claim = r.Field("MoneyToClaim") == null ? 0m : (decimal)r.Field("MoneyToClaim");
			if (waves < 0 || waves > missile.Future.Count || claim < 0 || claim > Math.Max(missile.MoneyRemaining, missile.Consolation))
				return Response.Error(400, "No such missile advance");
			missile.Prior.AddRange(missile.Future.Take(waves));
			missile.Future.RemoveRange(0, waves);
			missile.MoneyRemaining -= Math.Min(claim, missile.MoneyRemaining);
			missile.Consolation = Math.Max(0m, missile.Consolation - claim);
			if (missile.Future.Count == 0) HeldRounds.End(play);
			world.Change(r.Account, Reason.SlotsGamePlay, claim);
			return Response.Json(new { Common = world.Common(r.Account) });
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			var missile = HeldRounds.Of<Missile>(play);
			if (missile != null) state["MissileBonusInProgress"] = new[] { Dto(missile) };
		}

		static object Dto(Missile missile)
		{
			Func<decimal[][][], object> wave = drops => new { Drops = drops, Marked = new int[0] };
			return new
			{
				FutureWaves = missile.Future.Select(wave), PriorWaves = missile.Prior.Select(wave),
				ConsolationOriginal = missile.Original, ConsolationRemaining = missile.Consolation, MoneyRemaining = missile.MoneyRemaining,
			};
		}
	}
}
