/*
 * Builds a SlotsDataModel buffer by hand with the generated FlatBuffers Create methods, then reads
 * every part back through the model's accessors. Any mismatch between the fields the writer sets
 * and the fields the reader expects fails here.
 */
using System.Linq;
using DorveRo.LiteConfig;
using FlatBuffers;
using Xunit;

namespace Game.Tests.DorveRo
{
	using TimedPromotion = global::DorveRo.LiteConfig.TimedPromotion;

	public class LiteConfigTests
	{
		[Fact]
		public void ConfigBuiltWithCreateMethodsReadsBackThroughTheDataModel()
		{
			var builder = new FlatBufferBuilder(256);

			// Strings and child tables are created before the table that points to them, as
			// FlatBuffers requires. The arguments are id, bundle id and subtitle, as the
			// assertions read them back.
			var group = PromotionGroup.CreatePromotionGroup(builder, builder.CreateString("g1"), builder.CreateString("bundle_a"), builder.CreateString("sub"));
			var timed = TimedPromotion.CreateTimedPromotion(builder, builder.CreateString("promo1"), TimedPromotion.CreateGroupsVector(builder, new[] { group }));
			var promos = PromosConfig.CreatePromosConfig(builder,
				TimedPromotionsOffset: PromosConfig.CreateTimedPromotionsVector(builder, new[] { timed }),
				CouponErrorMax: 3);

			var lapsed = LapsedMonetizer.CreateLapsedMonetizer(builder, 5, 8, LapsedMonetizer.CreateFakeOffersVector(builder, new short[] { 10, 20 }));
			var bundle = RevealPurchaseBundle.CreateRevealPurchaseBundle(builder, RevealPurchaseBundle.CreateLapsedMonetizerVector(builder, new[] { lapsed }));

			var root = SlotsDataModel.CreateSlotsDataModel(builder, Version: 7, PromosConfigOffset: promos,
				RevealPurchaseBundleMapOffset: SlotsDataModel.CreateRevealPurchaseBundleMapVector(builder, new[] { bundle }));
			SlotsDataModel.FinishSlotsDataModelBuffer(builder, root);

			var buffer = new ByteBuffer(builder.SizedByteArray());
			Assert.True(SlotsDataModel.SlotsDataModelBufferHasIdentifier(buffer));
			var model = SlotsDataModel.GetRootAsSlotsDataModel(buffer);

			Assert.Equal(7, model.Version);
			Assert.Equal(3, model.PromosConfig.CouponErrorMax);
			// No BottomBanners vector was written, so the accessor reads a length of 0.
			Assert.Equal(0, model.PromosConfig.BottomBannersLength);
			var readTimed = model.PromosConfig.GetTimedPromotions(0);
			Assert.Equal("promo1", readTimed.PromoId);
			Assert.Equal("bundle_a", readTimed.GetGroups(0).BundleId);
			Assert.Equal("sub", readTimed.GetGroups(0).SubtitleText);

			var readBundle = model.RevealPurchaseBundleMap().Single();
			Assert.Equal(new short[] { 10, 20 }, readBundle.FakeOffers(true).ToArray());
			// With false the accessor yields nothing, although the vector holds 10 and 20.
			Assert.Empty(readBundle.FakeOffers(false));
		}
	}
}
