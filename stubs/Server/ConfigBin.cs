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
		public static byte[] Build(short version)
		{
			var builder = new FlatBufferBuilder(1024);
			var cards = GameRoutes.Games.Select((g, i) => GameCardConfig.CreateGameCardConfig(builder,
				builder.CreateString(g.Keys[0]), Availability.Available, g.UnlockLevel, i)).ToArray();
			var cardsVector = SlotsDataModel.CreateGameCardsVector(builder, cards);
			var noVendors = VideoAdConfig.CreateVendorsVector(builder, new Offset<VideoAdVendor>[0]);
			var adConfig = VideoAdConfig.CreateVideoAdConfig(builder, 0, 600, noVendors);
			var minVersion = builder.CreateString("0.0.0");
			var root = SlotsDataModel.CreateSlotsDataModel(builder, version, adConfig, adConfig, cardsVector,
				default(VectorOffset), minVersion, minVersion);
			SlotsDataModel.FinishSlotsDataModelBuffer(builder, root);
			return builder.SizedByteArray();
		}
	}
}
