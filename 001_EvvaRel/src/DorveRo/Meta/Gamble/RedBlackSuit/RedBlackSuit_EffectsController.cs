/*
 * Plays the win effects of the red/black/suit game: a number that flies from one text mesh to
 * another while pulsing in size, and an optional small explosion when it arrives. coPrepareEffects
 * must finish first, because it loads the font and the explosion prefab that the other coroutines
 * read from fields. coShowWagerWonDooberText builds a temporary text as a child of the destination
 * and tweens it there. It destroys the text after the tuned move interval and then may start
 * coShowWagerWonExplosionSmall, which removes its explosion after two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network.Models.Gamble;

namespace DorveRo.Meta.Gamble.RedBlackSuit
{
	public class RedBlackSuit_EffectsController : MonoBehaviour
	{
		private const float WAGER_WON_DOOBER_TEXT_MOVE_INTERVAL = 0.75f;

		private tk2dFontData wagerWonDooberFontData;
		private GameObject wagerWonExplosionSmallPrefab;

		/// <summary>
		/// Applied to both the start and the end position, so the text travels 25 units along -z
		/// from the source and destination positions.
		/// </summary>
		private Vector3 WAGER_WON_DOOBER_TEXT_OFFSET = Vector3.back * 25.0f;
		private Color WAGER_WON_DOOBER_TEXT_COLOR = ColorUtils.ColorFromIntRgb(162, 122, 241);

		public IEnumerator coPrepareEffects(RedBlackSuit_GambleTrigger trigger)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "FontData/System_CoopBlackShaded-BlackWhitedata", fontDataGO => wagerWonDooberFontData = fontDataGO.GetComponent<tk2dFontData>());
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(trigger.GambleGameBundle, "Prefabs/RedBlackSuit_WagerWonExplosionSmall", prefab => wagerWonExplosionSmallPrefab = prefab, true);
		}

		public IEnumerator coShowWagerWonDooberText(long amount, tk2dTextMesh srcText, tk2dTextMesh dstText, bool showExplosion)
		{
			tk2dTextMesh wagerWonDooberText = GameObjectUtils.AddNewChildWithComponent<tk2dTextMesh>(dstText.gameObject, "WagerWonDooberText");
			wagerWonDooberText.transform.position = srcText.transform.position + WAGER_WON_DOOBER_TEXT_OFFSET;
			wagerWonDooberText.scale = dstText.scale;
			wagerWonDooberText.font = wagerWonDooberFontData;
			wagerWonDooberText.anchor = TextAnchor.MiddleCenter;
			wagerWonDooberText.color = WAGER_WON_DOOBER_TEXT_COLOR;
			tk2dTextMeshUtils.SetText(wagerWonDooberText, NumberFormatter.FormatNumber(amount, NumberFormatter.FORMATTING.SHORT, 2));
			GameObjectUtils.SetLayerRecursively(wagerWonDooberText.gameObject, 16);

			GoTweenChain chain = new GoTweenChain();
			chain.autoRemoveOnComplete = true;
			// Before tuning, the two 0.375 s scale legs add up to the 0.75 s move interval, so the
			// pulse to double size and back lasts as long as the flight.
			GoTween tween = new GoTween(wagerWonDooberText.transform, ConfigManager.Config.MasterAnimationTuner(0.375f), new GoTweenConfig().scale(Vector3.one * 2.0f, false));
			tween.easeType = GoEaseType.Linear;
			chain.append(tween);
			tween = new GoTween(wagerWonDooberText.transform, ConfigManager.Config.MasterAnimationTuner(0.375f), new GoTweenConfig().scale(Vector3.one, false));
			tween.easeType = GoEaseType.Linear;
			chain.append(tween);
			chain.play();

			tween = wagerWonDooberText.transform.positionTo(ConfigManager.Config.MasterAnimationTuner(WAGER_WON_DOOBER_TEXT_MOVE_INTERVAL), dstText.transform.position + WAGER_WON_DOOBER_TEXT_OFFSET, false);
			tween.easeType = GoEaseType.BackOut;
			yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(WAGER_WON_DOOBER_TEXT_MOVE_INTERVAL));

			Destroy(wagerWonDooberText.gameObject);
			if (showExplosion) {
				StartCoroutine(coShowWagerWonExplosionSmall(dstText.gameObject));
			}
		}

		public IEnumerator coShowWagerWonExplosionSmall(GameObject parent)
		{
			// Waits one frame before adding the explosion. If no child is created, nothing is
			// destroyed.
			yield return null;

			GameObject explosionGO = GameObjectUtils.AddNewChild(parent, wagerWonExplosionSmallPrefab);
			if(explosionGO != null) {
				yield return new WaitForSeconds(2.0f);
				Destroy(explosionGO);
			}
		}
	}
}
