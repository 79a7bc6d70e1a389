// Stands in for the game's CDN (see Program.cs), the asset root that StartUpInfo hands out: the asset
// manifest (AssetManifest: Meta, Bundles, Configs) that Bootstrap.LoadAssetManifest reads, the asset bundles it lists, the LiteConfig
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
		/// <summary>
		/// The asset bundles the client loads by name from the CDN (strip and its journey with its card, the daily bonus, the slot library,
		/// the store, meta features, the rewards cards, the red/black/suit gamble, each game's lobby card and game bundle,
		/// each journey and its card: SlotsConfig's GetBundleFor* names); "main" and "definitions" ship with the client (its
		/// AssetManifest-Android.json), so they are not listed. Their art is not in the repo: each is served as a small
		/// stand-in file naming the bundle, which the engine stand-in opens as a bundle of blank assets.
		/// </summary>
		static readonly string[] BundleNames = new[] { "strip", "_journeys/mystrip", "_menus/_journeys/mystrip", "dailybonus", "dailybonuschest", "slot_lib", "default",
			"defaultvending", "_meta/_revealyourdeal/revealyourdeal", "_meta/_vip/vipplatform", "_rewards/crosspromo", "_rewards/price", "redblacksuit", "_meta/_2xp/doublexp" }
			.Concat(GameRoutes.Games.Concat(GE2Routes.Games).SelectMany(g => new[] { "_menus/_games/" + g.Id, "_games/" + g.Id }))
			.Concat(MetaRoutes.Journeys.SelectMany(j => new[] { "_journeys/" + j.ToLowerInvariant(), "_menus/_journeys/" + j.ToLowerInvariant() }))
			.Concat(MetaRoutes.Bundles).Concat(GameRoutes.Bundles).Concat(StoreRoutes.PromoBundles).ToArray();
		/// <summary>Version of the config the server publishes.</summary>
		public static short ConfigVersion = 1;

		public static void Add(Router router, World world)
		{
			router.Add("GET", Cdn + ManifestPath, r => Response.Json(new
			{
				Meta = new { _Date = DateTime.UtcNow.ToString("s"), _Hash = ConfigVersion.ToString() },
				Bundles = BundleNames.ToDictionary(b => b, b => new { Route = "bundles/", File = b.Replace('/', '.') + ".unity3d", Crc = ConfigVersion.ToString(), Type = "cdn" }),
				Configs = Languages.ToDictionary(l => l + SheetSuffix, l => new { Route = "localization/", File = l + SheetSuffix + ".xml", Crc = "0" }),
			}), auth: false);
			router.Add("GET", Cdn + "{folder}/manifest/version.txt", r => Response.Bytes(Encoding.UTF8.GetBytes(ConfigVersion.ToString()), "text/plain"), auth: false);
			router.Add("GET", Cdn + "{folder}/liteConfig/{platform}/config.bin", r => Response.Bytes(ConfigBin.Build(ConfigVersion), "application/octet-stream"), auth: false);
			router.Add("GET", Cdn + "bundles/{file}", r => BundleNames.Contains(BundleName(r.Arg("file")))
				? Response.Bytes(Encoding.UTF8.GetBytes("bundle " + BundleName(r.Arg("file"))), "application/octet-stream")
				: Response.Error(404, "No such bundle"), auth: false);
			router.Add("GET", Cdn + "localization/{file}", r => Response.Bytes(Encoding.UTF8.GetBytes(Sheet()), "text/xml"), auth: false);
		}

		static string BundleName(string file)
		{
			return file.EndsWith(".unity3d") ? file.Substring(0, file.Length - ".unity3d".Length).Replace('.', '/') : file;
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
