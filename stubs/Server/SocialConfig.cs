// Stands in for the game server's LiteConfig publishing of the local notifications (see ConfigBin.cs): the
// NOTIF_* texts as key values and PromosConfig.LocalNotifications (the idle days and the bonus banners)
// that NotificationManager reads.
using System.Linq;
using DorveRo.LiteConfig;
using FlatBuffers;

namespace GameServer
{
	public static class SocialConfig
	{
		static readonly string[][] NotificationTexts =
		{
			new[] { "NOTIF_TITLE", "Slots" },
			new[] { "NOTIF_DAILY_BONUS_MESSAGE", "Your daily bonus wheel is ready to spin!" },
			new[] { "NOTIF_HOURLY_BONUS_MESSAGE", "Your hourly bonus is ready to collect!" },
			new[] { "NOTIF_INACTIVITY_MESSAGE", "The reels miss you. Come back for a spin!" },
			new[] { "NOTIF_INACTIVITY_MESSAGE1", "Your bonuses are piling up. Come and collect them!" },
			new[] { "NOTIF_INACTIVITY_MESSAGE2", "New games are waiting for you!" },
			new[] { "NOTIF_INACTIVITY_MESSAGE3", "It has been a while. Free chips are waiting!" },
		};

		/// <summary>Days after the app is left at which an inactivity notification goes off.</summary>
		static readonly short[] IdleDays = { 1, 3, 7, 14 };

		public static Offset<DorveRo.LiteConfig.KeyValuePair>[] NotificationKeyValues(FlatBufferBuilder builder)
		{
			return NotificationTexts.Select(t => DorveRo.LiteConfig.KeyValuePair.CreateKeyValuePair(builder, builder.CreateString(t[0]), builder.CreateString(t[1]))).ToArray();
		}

		public static VectorOffset LocalNotifications(FlatBufferBuilder builder)
		{
			return PromosConfig.CreateLocalNotificationsVector(builder, new[]
			{
				LocalNotification.CreateLocalNotification(builder, builder.CreateString("inactivity"), LocalNotification.CreateDaysVector(builder, IdleDays)),
				LocalNotification.CreateLocalNotification(builder, builder.CreateString("daily_banner"), default(VectorOffset), builder.CreateString("daily_bonus_banner")),
				LocalNotification.CreateLocalNotification(builder, builder.CreateString("hourly_banner"), default(VectorOffset), builder.CreateString("hourly_bonus_banner")),
			});
		}
	}
}
