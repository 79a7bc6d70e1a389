using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates and manages a card which represents a category of rewards on the buy screen
/// </summary>
public class RewardCategoryCard : MenuCardDynamic
{
	/// <summary>
	/// The name of the category (physical, digital etc)
	/// </summary>
	protected string categoryName;

	public GameObject categoryHeaderObject;
	public GameObject categoryNameObject;

	/// <summary>
	/// Destroys dynamically created sprites
	/// </summary>
	protected override void DestroyDynamicSprites()
	{
		base.DestroyDynamicSprites();

		if (background != null)
		{
			GameObject.Destroy(background);
			background = null;
		}
	}

	/// <summary>
	/// Reward category cards are never locked. They are always marked ready.
	/// </summary>
	protected override bool CheckLocked()
	{
		status = ProgressCard.Status.READY;
		ConfigureLocked(false, 0);
		return false;
	}

	/// <summary>
	/// The getCardDownloadBundle function implementation. This is part of the constructor functionality as derived from MenuCardShell.
	/// </summary>
	protected override string GetCardDownloadBundle()
	{
		return null;
	}

	/// <summary>
	/// The getCardBundle function implementation. This is part of the constructor functionality as derived from MenuCardShell.
	/// </summary>
	protected override string GetCardBundle()
	{
		return ConfigManager.Config.GetBundleForRewardCategoryCard(categoryName);
	}

	/// <summary>
	/// The getDownloadBundles function implementation. This is part of the constructor functionality as derived from MenuCardShell.
	/// </summary>
	protected override List<string> GetDownloadBundles()
	{
		// The list is built once and reused. It holds only the category's card bundle.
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
		// The background is created from the bundle's card data. If the data is null the card is
		// never marked prepared.
		LoadCardDataFromAssetBundle<MenuCardDynamicData>(bundleName, "carddata", delegate(MenuCardDynamicData cardData) {
			if(cardData != null)
			{
				//initialize background
				Transform topTransform = transform.Find("Top");
				DynamicSpriteManager spriteManager = DynamicSpriteManager.GetInstance();
				spriteManager.CreateSpriteFromTexture(
					"Background", 
					cardData.backgroundTexture, 
					topTransform, 
					cardData.backgroundPosition,
					delegate(tk2dSprite cardSprite) {
					
					spritesFromTextures = new List<tk2dSprite>() { cardSprite };
					
					Transform defaultSpriteTransform = topTransform.FindChild("DefaultSprite");
					if(defaultSpriteTransform != null && defaultSpriteTransform.gameObject != null)
					{
						defaultSpriteTransform.gameObject.SetActive(false);
					}
					
					if (cardSprite != null)
					{
						background = cardSprite;
						background.scale = cardData.backgroundScale;
						background.transform.localRotation = new Quaternion(0, 0, 0, 0);
						background.gameObject.layer = topTransform.gameObject.layer;
					}
					
					// At normal game speed the sprites are hidden so the load effects coroutine
					// can reveal them. At a timescale below 0.25 they are left showing directly.
					if(Time.timeScale >= 0.25f)
					{
						if (background != null)
						{
							background.gameObject.SetActive(false);
						}
						if(defaultSpriteTransform != null && defaultSpriteTransform.gameObject != null)
						{
							defaultSpriteTransform.gameObject.SetActive(false);
						}
						
						StartCoroutine(coShowCardLoadedEffects());
					}
					
					prepared = true;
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

		if (categoryNameObject != null)
		{
			categoryNameObject.SetActive(true);
			tk2dTextMesh categoryNameText = categoryNameObject.GetComponent<tk2dTextMesh>();
			if(categoryNameText == null)
			{
				Trace.TraceWarning("CategoryName object in RewardCategoryCard doesn't contain a tk2dTextMesh component!");
			}
			else
			{
				// categoryName is set in Init. Calling ShowCard before Init would fail on ToUpper.
				tk2dTextMeshUtils.SetText(categoryNameText, categoryName.ToUpper());
			}
		}

		if (categoryHeaderObject != null)
		{
			categoryHeaderObject.SetActive(true);
		}
	}

	/// <summary>
	/// Initializes the card for the given reward category.
	/// </summary>
	/// <param name="categoryName">The name of the reward category</param>
	public override void Init(string categoryName)
	{
		// The base initializer runs before categoryName is stored. Anything the base calls that
		// reads categoryName sees the previous value.
		base.Init(categoryName);
		this.categoryName = categoryName;
		
		if (categoryHeaderObject != null)
		{
			categoryHeaderObject.SetActive(false);
		}

		if (categoryNameObject != null)
		{
			categoryNameObject.SetActive(false);
		}
		
		ConfigureAvailability(DorveRo.LiteConfig.Availability.Available);
		StartCoroutine(coWaitForDownload());
	}
}
