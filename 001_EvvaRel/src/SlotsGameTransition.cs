/*
 * Builds and disposes of the logo shown during a slots game transition. The coroutine creates an
 * empty "GameLogo" object and waits for the game's card data from its bundle. It adds a
 * SpriteRenderer child when a texture exists, moves the tree to the dialog layer and passes the
 * root to the callback. DestroyGameLogo releases tk2d sprites under the logo and unloads the card
 * bundle unless the game has a progressive.
 */
using System;
using System.Collections;
using UnityEngine;

public class SlotsGameTransition : GameTransition
{
	public SlotsGameTransition() : base()
	{
	}

	/// <summary>
	/// The logo tweens in from twice its size toward (0, 100, -13).
	/// </summary>
	protected override float GetLogoTweenInStartScale(){ return 2f; }
	protected override Vector3 GetLogoTweenTargetPos() { return new Vector3(0, 100, -13); }

	protected override void CreateGameLogo(Action<GameObject> callback)
	{
		StartCoroutine(coCreateGameLogo(callback));
	}

	private IEnumerator coCreateGameLogo(Action<GameObject> callback)
	{
		GameObject gameLogo = new GameObject();
		gameLogo.name = "GameLogo";
		gameLogo.transform.localScale = Vector3.one;

		yield return AssetBundleManager.GetAssetFromBundle<SlotsGameCardData>(ConfigManager.Config.
			GetBundleForGameCard(DorveRo.CacheDataManager.Singleton<CachedDataManager, CachedDataManager>.Instance.
			GetController<GameListController>().
			getAssetsNameByGameName(gameName)), 
			"slotsgamecarddata", 
			delegate(SlotsGameCardData cardData) 
			{
				if (cardData != null)
				{
					// TransitionTexture is preferred and LogoTexture is the fallback; with no card
					// or no texture, the callback still gets an empty root.
					Sprite logo =cardData.TransitionTexture != null ?
						cardData.TransitionTexture : 
						cardData.LogoTexture;
					if (logo != null)
					{
						GameObject logoObj = new GameObject();
						SpriteRenderer sr = logoObj.AddComponent(typeof(SpriteRenderer)) as SpriteRenderer;
						sr.sprite = logo;
						logoObj.name =  "logo";
						logoObj.transform.parent = gameLogo.transform;
						logoObj.transform.localPosition = new Vector3(0,0,-10);
						logoObj.transform.localScale = cardData.TransitionScale;
					}
				}
			}, true, true, false, true);

		// Set after the child is attached so the recursive call also moves the sprite.
		CameraUtils.SetLayerRecursively(gameLogo, CommonConfig.LAYER_INDEX_DIALOG_MASK);
		callback(gameLogo);
	}

	protected override void DestroyGameLogo()
	{
		tk2dSprite[] sprites = gameLogo.transform.GetComponentsInChildren<tk2dSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			DynamicSpriteManager.DestroySprite(sprites[i]);
		}

		// Progressive games keep their card bundle loaded.
		if(!MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(GameManager.GetInstance().GameID))
		{
			AssetBundleManager.UnloadBundle(ConfigManager.Config.GetBundleForGameCard(GameManager.GetInstance().GameID));
		}
	}
}
