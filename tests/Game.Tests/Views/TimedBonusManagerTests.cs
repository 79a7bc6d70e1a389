using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// TimedBonusManager counts the time to the next bonus by the server's clock: the target the
	/// server sends is compared with the device's time moved by the server's offset.
	/// </summary>
	[Collection("EngineLoop")]
	public class TimedBonusManagerTests
	{
		[Fact]
		public void Next_hourly_bonus_is_timed_by_the_server_clock()
		{
			var go = new GameObject("TimedBonusManagerTest");
			var manager = go.AddComponent<TimedBonusManager>();
			try
			{
				// The server runs an hour ahead of the device.
				manager.SetServerTime(DateTime.UtcNow.AddHours(1));

				// Due 90 minutes after the device's now: 30 minutes away on the server.
				manager.SetHourlyBonus(DateTime.UtcNow.AddMinutes(90));
				Assert.InRange(manager.SecondsToHourlyBonus(), 29 * 60f, 30 * 60f);
				Assert.False(manager.CanShowHourly());

				// Due 30 minutes after the device's now: already past on the server.
				manager.SetHourlyBonus(DateTime.UtcNow.AddMinutes(30));
				Assert.True(manager.CanShowHourly());
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(go);
			}
		}
	}
}
