// Stands in for the game's CDN (see Program.cs), the asset root that StartUpInfo hands out: the asset
// manifest (AssetManifest: Meta, Bundles, Configs) that Bootstrap.LoadAssetManifest reads, the LiteConfig
// version file and config.bin (LiteConfigAdapter), and the dynamic localization sheet that the manifest's
// configs point at (RemoteLoadManager, LocalizationLoadController.LoadXml).
using System;
using System.Linq;
using System.Security;
using System.Text;

namespace GameServer
{
	public static class AssetRoutes
	{
		public const string Cdn = "cdn/";
		public const string ManifestPath = "manifest/AssetManifest.json";
		const string SheetSuffix = "_Dynamic_Sheet";
		static readonly string[] Languages = { "EN", "ES", "FR", "DE", "IT", "PT", "JA", "KO", "ZH", "RU" };
		/// <summary>Version of the config the server publishes.</summary>
		public static short ConfigVersion = 1;

		public static void Add(Router router, World world)
		{
			router.Add("GET", Cdn + ManifestPath, r => Response.Json(new
			{
				Meta = new { _Date = DateTime.UtcNow.ToString("s"), _Hash = ConfigVersion.ToString() },
				Bundles = new { },
				Configs = Languages.ToDictionary(l => l + SheetSuffix, l => new { Route = "localization/", File = l + SheetSuffix + ".xml", Crc = "0" }),
			}), auth: false);
			router.Add("GET", Cdn + "{folder}/manifest/version.txt", r => Response.Bytes(Encoding.UTF8.GetBytes(ConfigVersion.ToString()), "text/plain"), auth: false);
			router.Add("GET", Cdn + "{folder}/liteConfig/{platform}/config.bin", r => Response.Bytes(ConfigBin.Build(ConfigVersion), "application/octet-stream"), auth: false);
			router.Add("GET", Cdn + "localization/{file}", r => Response.Bytes(Encoding.UTF8.GetBytes(Sheet()), "text/xml"), auth: false);
		}

		/// <summary>The texts of the keys this server's own answers name (challenge titles, goals, zones).</summary>
		static string Sheet()
		{
			var entries = new[] { Entry("CHALLENGE_SPINS", "Spin the reels"), Entry("GOAL_SPINS", "Spins") }
				.Concat(Enumerable.Range(1, MetaRoutes.ChallengesPerJourney / 5 + 1).Select(z => Entry("STRIP_ZONE_ZONE_" + z, "Zone " + z)));
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<sheet>\n" + string.Concat(entries) + "</sheet>\n";
		}

		static string Entry(string name, string text)
		{
			return "  <entry name=\"" + SecurityElement.Escape(name) + "\">" + SecurityElement.Escape(text) + "</entry>\n";
		}
	}
}
