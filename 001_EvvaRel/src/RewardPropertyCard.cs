/*
 * Shows one reward property as a menu card, using a background picture and a logo picture fetched
 * from URLs. Init parses the property id from the name it is given, looks up the property data and
 * configures the card as available and needing a download. StartCardDownload requests both
 * pictures and starts a coroutine that polls until both success callbacks have built and scaled
 * their hidden sprites. The coroutine then hides BGPlane and LogoPlane, runs the loaded effects,
 * feeds both sprites to any parallaxer and marks the card prepared. If either picture fails, the
 * failure callback stops that coroutine, configures the download as failed and marks the card
 * prepared.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using DorveRo.Rewards;
using DorveRo.LiteConfig;
using System.Collections.Generic;

public class RewardPropertyCard : MenuCardDynamic
{
	/// <summary>
	/// Left at 0 when the name given to Init is not a number, since int.TryParse writes 0 on
	/// failure.
	/// </summary>
	protected int propertyId;
	/// <summary>
	/// Set only inside the sprite-creation delegates of the two success callbacks;
	/// coMonitorCardDownload waits until both are true.
	/// </summary>
	protected bool logoLoaded = false;
	protected bool bgLoaded = false;
	protected IRewardPropertyData propertyData;
	public GameObject LogoPlane;
	public GameObject BGPlane;

	/// <summary>
	/// The background is stretched to exactly this width and height, so its aspect ratio is not
	/// kept.
	/// </summary>
	protected float fullBGWidth = 492;
	protected float fullBGHeight = 608;
	/// <summary>
	/// The box the logo must fit inside; unlike the background, the logo keeps its aspect ratio.
	/// </summary>
	protected float fullLogoWidth = 428;
	protected float fullLogoHeight = 136;

	protected override void DestroyDynamicSprites()
	{
		base.DestroyDynamicSprites();

		// The references are cleared after Destroy so the parallaxer setup and later checks see
		// them as gone.
		if(background != null)
		{
			Destroy(background);
			background = null;
		}

		if (logo != null)
		{
			Destroy(logo);
			logo = null;
		}
	}

	/// <summary>
	/// A property card is never locked: it always reports ready and unlocked.
	/// </summary>
	protected override bool CheckLocked()
	{
		status = Status.READY;

		ConfigureLocked(false);
		
		return false;
	}

	/// <summary>
	/// There is no download bundle; both pictures are fetched by URL instead.
	/// </summary>
	protected override string GetCardDownloadBundle()
	{
		return null;
	}
	
	protected override string GetCardBundle()
	{
		return propertyData.PropertyImageUrl;
	}

	protected override List<string> GetDownloadBundles()
	{
		// Built once, holding the property image URL; later calls return the same list.
		if (base.downloadBundleNames == null)
		{
			base.downloadBundleNames = new List<string>();
			base.downloadBundleNames.Add(GetCardBundle());
		}

		return base.downloadBundleNames;
	}

	protected override void StartCardDownload()
	{
		// Only runs in CARD_DOWNLOAD_REQUIRED, the status Init's ConfigureCardDownloadRequired
		// sets up. The monitor is stopped by name before it starts, so a repeated call does not
		// leave two monitors running.
		if (base.status == Status.CARD_DOWNLOAD_REQUIRED)
		{
			DownloadPropertyImages();

			StopCoroutine("coMonitorCardDownload");
			StartCoroutine("coMonitorCardDownload");
		}
	}

	protected override IEnumerator coWaitForDownload()
	{
		ConfigureCardDownloadRequired();
		
		// wait for things to settle
		yield return new WaitForSeconds(1);
		
		// The image URL is used as the bundle name. The loop polls every 2 seconds, switching the
		// card to downloading or failed until the manager reports it loaded.
		string cardbundle = GetCardBundle();
		
		while (!AssetBundleManager.IsBundleLoaded(cardbundle))
		{
			if (AssetBundleManager.IsBundleDownloading(cardbundle))
			{
				ConfigureCardDownloading();
			}
			else if (AssetBundleManager.DidBundleLoadFail(cardbundle))
			{
				ConfigureCardDownloadFailed();
			}
			
			yield return new WaitForSeconds(2);
		}
	}
	
	protected override IEnumerator coMonitorCardDownload()
	{
		// Both flags are set only by the success callbacks; if either picture fails, the failure
		// callback stops this loop, marks the card's download as failed and the card prepared.
		while(bgLoaded == false || logoLoaded == false)
		{
			yield return new WaitForSeconds(0.25f);
		}

		BGPlane.SetActive(false);
		LogoPlane.SetActive(false);

		StartCoroutine(coShowCardLoadedEffects());

		GameCardParallaxer parallaxer = GetComponent<GameCardParallaxer>();
		if (parallaxer != null)
		{
			parallaxer.Initialize(
				(background == null) ? null : background.transform,
				(logo == null) ? null : logo.transform);
		}
		
		prepared = true;
	}
	
	protected override void ShowCard()
	{
		base.ShowCard();			

		defaultSprite.gameObject.SetActive(false);
		foreach(tk2dSprite curSprite in spritesFromTextures)
		{
			curSprite.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Always false, so readiness comes only through the download path above.
	/// </summary>
	protected override bool CheckCardReady()
	{
		return false;
	}

	protected void DownloadPropertyImages()
	{
		// The sprites both downloads make are gathered here (the base card starts with none).
		spritesFromTextures = new List<tk2dSprite>();
		// Both requests share one failure callback, so whichever picture fails first ends the
		// monitor for the whole card.
		WWWImageGet.GetDataForImageURL(propertyData.PropertyImageUrl, BGPlane, OnRewardPropertyForegroundLoadSuccess, OnRewardPropertyImageFailed);
		WWWImageGet.GetDataForImageURL(propertyData.LogoImageUrl, LogoPlane, OnRewardPropertyLogoLoadSuccess, OnRewardPropertyImageFailed);
	}

	private void OnRewardPropertyForegroundLoadSuccess(WWW connection, string imageUrl, Texture2D texture)
	{
		// Unity's overloaded == makes a destroyed card compare equal to null, so a reply arriving
		// after the card is destroyed returns early.
		if (this == null)
		{
			Trace.TraceWarning("OnRewardPropertyForegroundLoadSuccess: Card has gone away in the background.");
			return;
		}

		try
		{
			connection.LoadImageIntoTexture(texture);

			// create dynamic sprite
			DynamicSpriteManager.GetInstance().CreateSpritesFromTextures(

				new List<string> { "PropertyForeground" },
				new List<Texture2D> { texture, },
				new List<Transform> { top.transform, },
				new List<Vector3> { new Vector3(0, 0, -3), },
				delegate(List<tk2dSprite> cardSprites)
				{
					spritesFromTextures.AddRange(cardSprites);

					// scale image
					foreach(tk2dSprite curSprite in cardSprites)
					{
						// Scaled per axis. Bounds of 246×304 give scale (2, 2), while 492×304
						// gives (1, 2), stretching it vertically.
						curSprite.scale = new Vector3(fullBGWidth / curSprite.GetBounds().size.x, fullBGHeight / curSprite.GetBounds().size.y, 1);

						// start inactive
						curSprite.gameObject.SetActive(false);
					}

					bgLoaded = true;
				}
			);
		}
		catch (System.Exception ex)
		{
			Trace.TraceError("OnRewardPropertyForegroundLoadSuccess: Error loading preview reward image[" + imageUrl + "]: " + ex);
		}
	}

	private void OnRewardPropertyLogoLoadSuccess(WWW connection, string imageUrl, Texture2D texture)
	{
		if (this == null)
		{
			Trace.TraceWarning("OnRewardPropertyLogoLoadSuccess: Card has gone away in the background.");
			return;
		}

		try
		{
			connection.LoadImageIntoTexture(texture);

			// create dynamic sprite
			DynamicSpriteManager.GetInstance().CreateSpritesFromTextures(

				new List<string> { "PropertyLogo" },
				new List<Texture2D> { texture, },
				new List<Transform> { bottom.transform, },
				new List<Vector3> { new Vector3(0, 0, -3), },

				delegate(List<tk2dSprite> cardSprites)
				{
					spritesFromTextures.AddRange(cardSprites);
					
					foreach(tk2dSprite curSprite in cardSprites)
					{
						// scale image to fit in area of max Width adn Height
						Bounds bounds = curSprite.GetBounds();

						// Takes the smaller of the width and height ratios so the logo fits the
						// 428×136 box. For bounds 214×100, the width ratio is 2 and the height
						// ratio is 1.36. The result is 1.36, giving about 291×136.
						float newScale = fullLogoWidth / bounds.size.x;
						if (newScale > (fullLogoHeight / bounds.size.y))
						{
							newScale = (fullLogoHeight / bounds.size.y);
						}
						curSprite.scale = new Vector3(newScale, newScale, 1);


						// start inactive
						curSprite.gameObject.SetActive(false);
					}
					

					logoLoaded = true;
				}
			);
		}
		catch (System.Exception ex)
		{
			Trace.TraceError("OnRewardPropertyLogoLoadSuccess: Error loading preview reward image[" + imageUrl + "]: " + ex);
		}
	}

	private void OnRewardPropertyImageFailed(string imageUrl, string error)
	{
		Trace.TraceInformation("OnRewardPropertyImageFailed: this[" + this + "]");
		Trace.TraceError("OnRewardPropertyImageFailed: Error loading property reward image[" + imageUrl + "]: " + error);

		if (this == null)
		{
			return;
		}

		// Stopping the monitor keeps it from running the loaded effects later. The card is still
		// marked prepared, so it no longer counts as waiting.
		StopCoroutine("coMonitorCardDownload");
		ConfigureCardDownloadFailed();
		prepared = true;
	}
	
	public override void Init(string partnerName)
	{
		base.Init(partnerName);

		//partnerName is a number in a string.
		int.TryParse(partnerName, out propertyId);
		
		// An id that failed to parse is looked up as 0.
		propertyData = RewardsManager.Instance.GetProperty(propertyId);
		
		ConfigureAvailability(Availability.Available);
		ConfigureCardDownloadRequired();
	}
	
}
