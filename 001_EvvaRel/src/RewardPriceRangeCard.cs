using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Defines a reward store's price range card on the buy screen
/// </summary>
public class RewardPriceRangeCard : MenuCardDynamic
{
	protected string priceRange;
	protected string priceRangeSprite;

	/// <summary>
	/// Neither dictionary is used in the code shown.
	/// </summary>
	private static Dictionary<string, int> priceRangeValues = null;
	private static Dictionary<string, int> priceRangeLookup = null;

	/// <summary>
	/// Destroys dynamically created sprites
	/// </summary>
	protected override void DestroyDynamicSprites()
	{
		base.DestroyDynamicSprites();
		
		if (foreground != null)
		{
			GameObject.Destroy(foreground);
			foreground = null;
		}
		if (background != null)
		{
			GameObject.Destroy(background);
			background = null;
		}
	}

	/// <summary>
	/// The getCardDownloadBundle function implementation. This is part of the constructor functionality as derived from MenuCardShell.
	/// </summary>
	protected override string GetCardDownloadBundle()
	{
		return null;
	}

	/// <summary>
	/// Price range cards are never locked. They are always marked ready.
	/// </summary>
	protected override bool CheckLocked()
	{
		status = ProgressCard.Status.READY;
		ConfigureLocked(false, 0);
		return false;
	}

	/// <summary>
	/// The getCardBundle function implementation. This is part of the constructor functionality as derived from MenuCardShell.
	/// </summary>
	protected override string GetCardBundle()
	{
		return ConfigManager.Config.BUNDLE_REWARDS_PRICE_RANGE;
	}

	/// <summary>
	/// The getDownloadBundles function implementation. This is part of the constructor functionality as derived from MenuCardShell.
	/// </summary>
	protected override List<string> GetDownloadBundles()
	{
		if (downloadBundleNames == null)
		{
			downloadBundleNames = new List<string>();
			downloadBundleNames.Add(GetCardBundle());
		}
		return downloadBundleNames;
	}

	/// <summary>
	/// Executes when the card is ready to be used
	/// </summary>
	protected override void OnCardReady()
	{
		string bundleName = GetCardBundle();
		
		LoadCardDataFromAssetBundle<RewardCardPriceRangeData>(bundleName, "carddata", delegate(RewardCardPriceRangeData cardData) {
			if(cardData != null)
			{
				//initialize foreground and background
				Transform topTransform = transform.Find("Top");
				PSLog.Log(this, "PRICE RANGE[" + priceRange + "]");
				
				Texture2D priceRangeTex = null;
				// Only these four range strings pick a texture. Any other value leaves the
				// foreground texture null.
				switch(priceRange)
				{
				case("0-10K"):
					priceRangeTex = cardData.zeroToTenK;
					break;
				case("10K-20K"):
					priceRangeTex = cardData.tenKToTwentyK;
					break;
				case("20K-50K"):
					priceRangeTex = cardData.twentyKToFiftyK;
					break;
				case("50K+"):
					priceRangeTex = cardData.fiftyKPlus;
					break;
				}
				
				//initialize background
				DynamicSpriteManager spriteManager = DynamicSpriteManager.GetInstance();
				List<string> spriteNames = new List<string>() { "Background", "Foreground"};
				List<Texture2D> spriteTextures = new List<Texture2D> { cardData.backgroundTexture, priceRangeTex };
				List<Transform> spriteParents = new List<Transform> { topTransform , topTransform };
				List<Vector3> spritePositions = new List<Vector3> { cardData.backgroundPosition, cardData.foregroundPosition };
				// Names, textures, parents and positions are parallel lists. Index 0 is the
				// background and index 1 the foreground, which the callback relies on.
				spriteManager.CreateSpritesFromTextures(spriteNames, spriteTextures, spriteParents, spritePositions,
				    delegate(List<tk2dSprite> cardSprites){
					
					spritesFromTextures = cardSprites;
					
					if (cardSprites[0] != null)
					{
						background = cardSprites[0];
						background.scale = cardData.backgroundScale;
						background.transform.localRotation = new Quaternion(0, 0, 0, 0);
						background.gameObject.layer = topTransform.gameObject.layer;
					}
					if (cardSprites[1] != null)
					{
						foreground = cardSprites[1];
						foreground.scale = cardData.foregroundScale;
						foreground.transform.localRotation = new Quaternion(0, 0, 0, 0);
						foreground.gameObject.layer = topTransform.gameObject.layer;
					}
					
					// At normal game speed the sprites are hidden so the load effects coroutine
					// can reveal them. At a timescale below 0.25 they are shown straight away.
					if(Time.timeScale >= 0.25f)
					{
						if (background != null)
						{
							background.gameObject.SetActive(false);
						}
						if (foreground != null)
						{
							foreground.gameObject.SetActive(false);
						}
						
						StartCoroutine(coShowCardLoadedEffects());
					}
				});
			}
		});
	}

	/// <summary>
	/// Shows the card once it has been loaded
	/// </summary>
	protected override void ShowCard()
	{
		base.ShowCard();

		title.SetActive(true);
	}

	/// <summary>
	/// Initializes the card for the given price range.
	/// </summary>
	/// <param name="priceRange">The price range shown on the card</param>
	/// <param name="priceRangeSprite">The sprite name for the price range</param>
	public void Init(string priceRange, string priceRangeSprite)
	{
		base.Init(priceRange);
		this.priceRange = priceRange;
		this.priceRangeSprite = priceRangeSprite;

		// The title shows the range string as given. It stays hidden until ShowCard.
		titleText.text = priceRange;
		title.SetActive(false);
		
		ConfigureAvailability(DorveRo.LiteConfig.Availability.Available);
		StartCoroutine(coWaitForDownload());
	}
}
