/*
 * Checks LiteConfig's download path against a local HTTP server. The adapter polls a version file,
 * fetches the FlatBuffers config only when that version is new, and hands each decoded model to
 * OnConfigChange subscribers. A second test checks that waiting on an asset the manifest does not
 * list ends with a null value. Both are in the EngineLoop collection, so xUnit runs them one after
 * another with the other tests that drive the shared loop and singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DorveRo.LiteConfig;
using FlatBuffers;
using UnityEngine;
using Xunit;

namespace Game.Tests.DorveRo
{
	[Collection("EngineLoop")]
	public class LiteConfigDownloadTests
	{
		[Fact]
		public void TheConfigIsDownloadedOnceAndAgainOnlyWhenItsVersionChanges()
		{
			// Each run gets a new PlayerPrefs file, so nothing an earlier run saved is read by
			// this one.
			Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "dorvero-liteconfig-" + Guid.NewGuid() + ".txt"));
			string version = "3";
			short couponErrorMax = 4;
			var served = new List<string>();
			int port = NetworkManagerTests.FreePort();
			HttpListener listener = NetworkManagerTests.Serve(port, "/cdn/", context =>
			{
				string path = context.Request.Url.AbsolutePath;
				// The listener answers on its own threads while the test reads this list, so every
				// access takes the lock.
				lock (served)
					served.Add(path);
				// version and couponErrorMax are captured, so assigning them later changes what
				// the next request is served.
				byte[] body = path.EndsWith("version.txt") ? Encoding.UTF8.GetBytes(version) : BuildConfig(couponErrorMax);
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			});

			try
			{
				var delivered = new List<short>();
				Action<SlotsDataModel> onChange = model => delivered.Add(model.PromosConfig.CouponErrorMax);
				LiteConfigAdapter.Instance.OnConfigChange += onChange;
				try
				{
					LiteConfigAdapter.Instance.Initialize("http://127.0.0.1:" + port + "/cdn/version.txt",
						"http://127.0.0.1:" + port + "/cdn/liteConfig/{0}/config.bin", TimeSpan.FromSeconds(0.2));
					Assert.True(EngineLoop.RunUntil(() => delivered.Count == 1, 3000));
					Assert.Equal(3, global::DorveRo.LiteConfig.Singleton<ILiteConfig, LiteConfigManager>.Instance.Version);

					// Same version on the next polls: nothing new is downloaded.
					Assert.True(EngineLoop.RunUntil(() => { lock (served) return served.Count(p => p.EndsWith("version.txt")) >= 3; }, 3000));
					// Three version polls have passed with the version still 3, so exactly one
					// model must have been delivered.
					Assert.Single(delivered);

					// From the next poll the served version is 4, so the config is fetched a
					// second time. Its coupon value 9 is delivered after the first 4, which makes
					// two config downloads in all.
					version = "4";
					couponErrorMax = 9;
					Assert.True(EngineLoop.RunUntil(() => delivered.Count == 2, 3000));
					Assert.Equal(new short[] { 4, 9 }, delivered);
					lock (served)
						Assert.Equal(2, served.Count(p => p.EndsWith("/config.bin")));
				}
				finally
				{
					LiteConfigAdapter.Instance.OnConfigChange -= onChange;
				}
			}
			finally
			{
				listener.Close();
			}
		}

		[Fact]
		public void AConfigMissingFromTheAssetManifestEndsItsWaitWithNoValue()
		{
			var manager = RemoteLoadManager.GetInstance();
			// A manifest with no configs, so the lookup of NotInTheManifest below finds no entry.
			manager.UpdateAssetManifestFromCdn("http://127.0.0.1:9/cdn/", new AssetManifest { Configs = new Dictionary<string, AssetManifest.Config>() });
			manager.LoadAsset("NotInTheManifest", "txt");
			var co = manager.getLoadedAsset<string>("NotInTheManifest");
			bool ended = false;
			manager.StartCoroutine(WaitFor(co.coroutine, () => ended = true));

			Assert.True(EngineLoop.RunUntil(() => ended, 120), "the wait for a config missing from the manifest never ended");
			Assert.Null(co.Value);
		}

		/// <summary>
		/// Yielding the inner coroutine suspends this one until that coroutine ends, so ended runs
		/// only after the wait is over.
		/// </summary>
		static System.Collections.IEnumerator WaitFor(Coroutine coroutine, Action ended)
		{
			yield return coroutine;
			ended();
		}

		/// <summary>
		/// Only PromosConfig.CouponErrorMax is set; the first test tells one download from the next
		/// by that value.
		/// </summary>
		static byte[] BuildConfig(short couponErrorMax)
		{
			var builder = new FlatBufferBuilder(64);
			var promos = PromosConfig.CreatePromosConfig(builder, CouponErrorMax: couponErrorMax);
			SlotsDataModel.FinishSlotsDataModelBuffer(builder, SlotsDataModel.CreateSlotsDataModel(builder, PromosConfigOffset: promos));
			return builder.SizedByteArray();
		}
	}
}
