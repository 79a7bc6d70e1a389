// Stands in for the game server's LiteConfig publishing (see Program.cs): config.bin is the SlotsDataModel
// FlatBuffer, built with the project's own generated Create methods (DorveRo.LiteConfig) from the
// server's game list; version.txt carries its version, so the client's poll sees when it changes.
using System.Linq;
using DorveRo.LiteConfig;
using FlatBuffers;

namespace GameServer
{
	public static class ConfigBin
	{
		/// <summary>Wrong coupon codes a player may enter before the client stops taking more.</summary>
		public const short CouponErrorMax = 5;

		public static byte[] Build(short version)
		{
			var builder = new FlatBufferBuilder(1024);
			var cards = GameRoutes.Games.Concat(GE2Routes.Games).Select((g, i) => GameCardConfig.CreateGameCardConfig(builder,
				builder.CreateString(g.Keys[0]), Availability.Available, g.UnlockLevel, i, GambleUnlockLevel: GambleRoutes.UnlockLevel(g))).ToArray();
			var cardsVector = SlotsDataModel.CreateGameCardsVector(builder, cards);
			var noVendors = VideoAdConfig.CreateVendorsVector(builder, new Offset<VideoAdVendor>[0]);
			var adConfig = VideoAdConfig.CreateVideoAdConfig(builder, 0, 600, noVendors);
			var minVersion = builder.CreateString("0.0.0");
			// The store's promotions (StoreRoutes) are running; coupons (the coupon route) are on.
			var promos = PromosConfig.CreatePromosConfig(builder, PromosConfig.CreateTimedPromotionsVector(builder, StoreRoutes.TimedPromotions(builder)),
				PromosConfig.CreateBottomBannersVector(builder, StoreRoutes.BottomBanners(builder)),
				PromosConfig.CreateEventBlockersVector(builder, new Offset<EventBlocker>[0]),
				PromosConfig.CreateCrossPromosVector(builder, new Offset<CrossPromoDialog>[0]),
				PromosConfig.CreateLowFundsBundlesVector(builder, StoreRoutes.LowFundsBundles(builder)),
				SocialConfig.LocalNotifications(builder),
				PromosConfig.CreateRatingIntervalsVector(builder, new Offset<RatingInterval>[0]), CouponErrorMax);
			var keyValues = SlotsDataModel.CreateKeyValuesVector(builder, new[] { DorveRo.LiteConfig.KeyValuePair.CreateKeyValuePair(builder,
				builder.CreateString("Coupons_Enabled"), builder.CreateString("true")) }.Concat(SocialConfig.NotificationKeyValues(builder)).ToArray());
			var journeyCards = SlotsDataModel.CreateJourneyCardsVector(builder, MetaRoutes.JourneyCards(builder));
			var root = SlotsDataModel.CreateSlotsDataModel(builder, version, adConfig, adConfig, cardsVector,
				journeyCards, minVersion, minVersion, promos, default(VectorOffset), keyValues);
			SlotsDataModel.FinishSlotsDataModelBuffer(builder, root);
			return builder.SizedByteArray();
		}
	}
}
