using UnityEngine;
using DorveRo.LiteConfig;

namespace DorveRo.Social
{
	public static class SocialContentUtil
	{
		/// <summary>
		/// Returns null for an unknown game or an unsupported environment; otherwise falls back to
		/// the default share image when no CDN path can be built.
		/// </summary>
		public static string GetFBShareImageURL(string gameName)
		{
			GameCardConfig card = LiteConfigAdapter.Instance.DataModel.GetGameCard(gameName);
			string url = null;	//set to null by default

			if( card == null )
			{
				PSLog.LogError("Unidentified game name:" + gameName);
				return null;
			}

			if( !string.IsNullOrEmpty(card.CDNImageURL) )
			{
				// An absolute URL is used as is, with no environment prefix.
				if(card.CDNImageURL.StartsWith("http")){
					return card.CDNImageURL;
				}

				string fbSharePathKey = (ConfigManager.Network.IsProd()) ? "FB_SHARE_CDN_PATH_PROD" : "FB_SHARE_CDN_PATH_FORMAT_DEV";
				string sharePath = LiteConfigAdapter.Instance.DataModel.GetKeyValueParameter(fbSharePathKey);

				if( !string.IsNullOrEmpty(sharePath) )
				{
					if( sharePath.Contains( "{0}" ) )
					{
						string envPath = GetEnvirPath();

						if( envPath == null )
						{
							PSLog.LogError(ConfigManager.Network.GetEnvironment() + " is not supported!");
							return null;
						}

						// The path format takes the environment segment as {0}; the image path is
						// appended after formatting.
						url = string.Format( sharePath, envPath ) + card.CDNImageURL;
					}
					else
					{
						url = sharePath + card.CDNImageURL;
					}
				}

			}

			if( string.IsNullOrEmpty(url) )
			{
				//fall back to the configured default image url
				url = LiteConfigAdapter.Instance.DataModel.GetKeyValueParameter("FB_SHARE_GAME_IMAGE_DEFAULT");
			}

			return url;
		}

		/// <summary>
		/// Returns null for plain "dev", which GetFBShareImageURL treats as unsupported. "d" maps
		/// to "demo", "dev2" to "dev2.dorvero", and anything else passes through lowercased.
		/// </summary>
		public static string GetEnvirPath()
		{
			string env = ConfigManager.Network.GetEnvironment();
			string envLowerCase = env.ToLower();

			if( envLowerCase == "dev")
			{
				return null;
			}else if( envLowerCase == "d"){
				return "demo";
			}else if( envLowerCase.StartsWith("dev")){
				return envLowerCase + ".dorvero";
			}else{
				return envLowerCase;
			}
		}
	}
}
