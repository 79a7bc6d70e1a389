/*
 * Replaces a challenge option's picture with a slot game's logo, loaded from that game's card data
 * bundle under _menus/_games/. A new container takes the old picture's parent and local position
 * at half scale, and the old picture is then destroyed.
 */
using System.Collections;
using UnityEngine;


public class SlotsChallengeOptionController : ChallengeOptionController 
{
	
	protected override IEnumerator SetOptionPicWithAction( string actionStr )
	{
		actionStr = "_menus/_games/" + actionStr;
		GameObject gameLogo = new GameObject();
		gameLogo.name = "GameLogo";
		gameLogo.transform.localScale = Vector3.one;

		Coroutine<SlotsGameCardData> gameLogoCor = AssetBundleManager.GetAssetFromBundle<SlotsGameCardData>(actionStr, "slotsgamecarddata", true, true, false, true);
		yield return gameLogoCor.coroutine;
		// If the data or its texture is missing, the container stays empty but still replaces the
		// picture.
		if(gameLogoCor.Value != null && gameLogoCor.Value.LogoTexture != null)
		{
			GameObject go = new GameObject();
			SpriteRenderer r = go.AddComponent<SpriteRenderer> ();
			r.sprite = gameLogoCor.Value.LogoTexture;
			go.name = "logo";
			go.transform.parent = gameLogo.transform;
			go.transform.localPosition = new Vector3(0,0,-10);
			go.transform.localScale = gameLogoCor.Value.LogoScale;
		}
		
		gameLogo.layer = CommonConfig.LAYER_INDEX_TOPUI;
		gameLogo.transform.parent = optionPic.transform.parent;
		foreach(Transform t in gameLogo.GetComponentInChildren<Transform>())
		{
			t.gameObject.layer = gameLogo.layer;
		}
		gameLogo.transform.localPosition = optionPic.transform.localPosition;
		gameLogo.transform.localScale = Vector3.one * 0.5f;
		Destroy(optionPic.gameObject);
	}

}
