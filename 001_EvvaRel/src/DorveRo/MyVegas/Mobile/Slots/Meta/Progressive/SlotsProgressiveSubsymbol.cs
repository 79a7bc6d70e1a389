/*
 * Drives the progressive-jackpot subsymbol shown on a slot symbol: coInitialize stretches its
 * frame and effects to the reel symbol size and skins it from a ProgressiveLevelData, and
 * showEffect/hideEffect switch tiered particle effects on and off as reels land. showEffect always
 * calls hideEffect first, so at most one pair of spawned effect copies is tracked at a time. Both
 * methods ask the shared ProgressiveController whether the progressive is active on currentReel,
 * and hideEffect acts only when it is, so currentReel must be set by showEffect before hiding does
 * anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace DorveRo.MyVegas.Mobile.Slots.Meta.Progressive
{
	public class SlotsProgressiveSubsymbol : MonoBehaviour
	{
		/// <summary>
		/// The chosen tier's prefabs (small, medium, large or winner), set by showEffect and
		/// cleared by hideEffect.
		/// </summary>
		private GameObject currentEffectTop;
		private GameObject currentEffectBot;
		/// <summary>
		/// Live copies instantiated from the current tier's prefabs; a null value means showEffect
		/// may spawn a new copy.
		/// </summary>
		private GameObject newEffectTop;
		private GameObject newEffectBot;
		[SerializeField] 
		private Animator currentAnimation;
		[SerializeField]
		private GameObject smallEffectTop;
		[SerializeField] 
		private GameObject smallEffectBot;
		[SerializeField] 
		private GameObject mediumEffectTop;
		[SerializeField] 
		private GameObject mediumEffectBot;
		[SerializeField] 
		private GameObject largeEffectTop;
		[SerializeField] 
		private GameObject largeEffectBot;
		[SerializeField] 
		private GameObject winnerEffecTop;
		[SerializeField] 
		private GameObject winnerEffectBot;
		[SerializeField] 
		private tk2dTextMesh progressiveText;
		[SerializeField] 
		private GradientController innerGradient;
		[SerializeField] 
		private tk2dSlicedSprite topSprite;
		[SerializeField]
		private tk2dSlicedSprite innerSprite;
		[SerializeField]
		private GameObject TopEffect;
		[SerializeField]
		private GameObject BottomEffect;
		[SerializeField]
		private GameObject TopEffectGo;
		[SerializeField]
		private GameObject BottomEffectGo;
		[SerializeField]
		private GameObject JackpotLetters;
		[SerializeField]
		private GameObject fakeProgressiveEffect;
		[SerializeField]
		private GameObject realProgressiveEffect;
		[SerializeField]
		private bool shouldModifyShader = true;

		/// <summary>
		/// Full symbol height passed to coInitialize; showEffect offsets spawned copies by half of
		/// it. With the default -1, integer division gives an offset of 0.
		/// </summary>
		public int spriteSize = -1;

		/// <summary>
		/// Reel index the active check runs against; -1 until showEffect receives a reel other than
		/// -1.
		/// </summary>
		protected int currentReel = -1;

		/// <summary>
		/// The art is laid out for a 50-unit symbol, so only the extra height beyond 50 is applied.
		/// For example, with spriteSize 150 the sprites grow by 100 and the top and bottom pieces
		/// move 50 apart each way. A value of 0 leaves the layout untouched.
		/// </summary>
		public IEnumerator coInitialize(Color start, Color end, int spriteSize, ProgressiveLevelData level)
		{
			if (spriteSize != 0) {
				this.spriteSize = spriteSize;
				// Only the local parameter is reduced; the field keeps the full size for
				// showEffect. spriteSize / 2 is integer division, so 101 gives 51 and then a shift
				// of 25.
				spriteSize -= 50;
				
				if(fakeProgressiveEffect != null) {
					if (fakeProgressiveEffect.transform.FindChild ("Top") != null) {
						GameObject fakeProgressiveEffectTop = fakeProgressiveEffect.transform.FindChild ("Top").gameObject;
						fakeProgressiveEffectTop.transform.localPosition = new Vector3 (fakeProgressiveEffectTop.transform.localPosition.x, fakeProgressiveEffectTop.transform.localPosition.y + (spriteSize / 2), fakeProgressiveEffectTop.transform.localPosition.z);
					}
					
					if (fakeProgressiveEffect.transform.FindChild ("Bot") != null) {
						GameObject fakeProgressiveEffectBottom = fakeProgressiveEffect.transform.FindChild ("Bot").gameObject;
						fakeProgressiveEffectBottom.transform.localPosition = new Vector3 (fakeProgressiveEffectBottom.transform.localPosition.x, fakeProgressiveEffectBottom.transform.localPosition.y - (spriteSize / 2), fakeProgressiveEffectBottom.transform.localPosition.z);
					}

					if(fakeProgressiveEffect.transform.FindChild("Frame")) {
						GameObject fakeProgressiveEffectInner = fakeProgressiveEffect.transform.FindChild ("Frame").gameObject;
						tk2dSlicedSprite sprite = fakeProgressiveEffectInner.GetComponent<tk2dSlicedSprite>();
						if(sprite != null) {
							sprite.dimensions = new Vector2(sprite.dimensions.x, sprite.dimensions.y +  spriteSize);
						}
					}
				}

				if(innerSprite != null) {
					innerSprite.dimensions = new Vector2(innerSprite.dimensions.x, innerSprite.dimensions.y +  spriteSize);
				}

				if(topSprite != null) {
					topSprite.dimensions = new Vector2(topSprite.dimensions.x, topSprite.dimensions.y +  spriteSize);
				}

				if(TopEffect != null) {
					TopEffect.transform.localPosition = new Vector3 (TopEffect.transform.localPosition.x, TopEffect.transform.localPosition.y + (spriteSize / 2), TopEffect.transform.localPosition.z);
				}
				
				if(BottomEffect != null) {
					BottomEffect.transform.localPosition = new Vector3 (BottomEffect.transform.localPosition.x, BottomEffect.transform.localPosition.y - (spriteSize / 2), BottomEffect.transform.localPosition.z);
				}

				if(progressiveText != null ) {
					progressiveText.transform.localPosition = new Vector3 (progressiveText.transform.localPosition.x, progressiveText.transform.localPosition.y - (spriteSize / 2), progressiveText.transform.localPosition.z);
				}
			}

			// Counter setup and skinning need both a level and the text; the gradient step below
			// runs either way.
			if(level != null && progressiveText != null) {
				ProgressiveCounterView View = progressiveText.GetComponent<ProgressiveCounterView>();
				if(View != null)
				{
					DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveDataElement dataElement = MetaControllers.GetInstance().ProgressiveController.GetProgressiveDataElement(string.Empty);
					// The counter view is bound only for single-jackpot progressives; other types
					// leave it uninitialized.
					if(dataElement != null && (dataElement.TypeOfProgressive == DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveType.SingleJackpot))
					{
						View.Initialize(dataElement.GetSingleJackpotDataWrapper());
					}
				}
				
				if (shouldModifyShader) {
					// Waits for the shader load. The callback swaps topSprite's shader, and the
					// banner color is set afterward on that same material.
					yield return AssetBundleManager.GetAssetFromBundle<Shader> ("main", "Shaders/OverlayShader", (Shader shader) => {
						((topSprite.transform)).GetComponent<Renderer>().material.shader = shader;
					});
					((topSprite.transform)).GetComponent<Renderer>().material.SetColor("_Color", level.BannerColor);
				}

				if (shouldModifyShader) {
					if (level.SubSymbolTop != null && TopEffectGo.GetComponent<Renderer>() != null) {
						TopEffectGo.GetComponent<Renderer> ().material.mainTexture = level.SubSymbolTop;
					}
					if (level.SubSymbolBottom != null && BottomEffectGo.GetComponent<Renderer> () != null) {
						BottomEffectGo.GetComponent<Renderer> ().material.mainTexture = level.SubSymbolBottom;
					}
					// Each letter child is given the level's Bold texture when the level defines
					// that letter's texture; letters without one keep their current texture.
					if (level.JTex != null) {
						JackpotLetters.transform.FindChild ("J").GetComponent<Renderer> ().material.mainTexture = level.JTexBold;
					}
					if (level.ATex != null) {
						JackpotLetters.transform.FindChild ("A").GetComponent<Renderer> ().material.mainTexture = level.ATexBold;
					}
					if (level.CTex != null) {
						JackpotLetters.transform.FindChild ("C").GetComponent<Renderer> ().material.mainTexture = level.CTexBold;
					}
					if (level.KTex != null) {
						JackpotLetters.transform.FindChild ("K").GetComponent<Renderer> ().material.mainTexture = level.KTexBold;
					}
					if (level.PTex != null) {
						JackpotLetters.transform.FindChild ("P").GetComponent<Renderer> ().material.mainTexture = level.PTexBold;
					}
					if (level.OTex != null) {
						JackpotLetters.transform.FindChild ("O").GetComponent<Renderer> ().material.mainTexture = level.OTexBold;
					}
					if (level.TTex != null) {
						JackpotLetters.transform.FindChild ("T").GetComponent<Renderer> ().material.mainTexture = level.TTexBold;
					}
				}
			}
			
			// Without a gradient controller, only the start color is used, as a flat tint on
			// innerSprite.
			if(innerGradient != null) {
				innerGradient.startColor = start;
				innerGradient.endColor = end;
			}
			else {
				innerSprite.color = start;
			}
		}

		/// <summary>
		/// Shows the placeholder effect in place of the real one; showEffect reverses this.
		/// </summary>
		public void showFakeEffect() {
			fakeProgressiveEffect.SetActive (true);
			realProgressiveEffect.SetActive (false);
		}

		/// <summary>
		/// reel picks the tier: 0–1 small, 2–3 medium, 4 large, anything else winner. Passing -1
		/// keeps the previous currentReel for the active check but selects the winner tier. ForceOn
		/// replays the "On" animation without spawning new copies.
		/// </summary>
		public void showEffect(int reel, bool ForceOn = false)
		{
			if(fakeProgressiveEffect != null) {
				fakeProgressiveEffect.SetActive (false);
			}
			if (realProgressiveEffect != null) {
				realProgressiveEffect.SetActive(true);
			}
			// Stops and releases any copies from an earlier call before new ones are chosen.
			hideEffect ();
			if(reel != -1)
			{
				currentReel = reel;
			}

			// Only display if the progressive is active on the current reel
			bool isActive = MetaControllers.GetInstance().ProgressiveController.getIsProgressiveActiveOnReel(currentReel);
			if (isActive) {
				// The switch uses reel, not currentReel, so a -1 call falls to the default case,
				// which plays no sound.
				switch (reel) {
				case 0:
					SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_index_01, .5f);
						currentEffectTop = smallEffectTop;
						currentEffectBot = smallEffectBot;
						break;
				case 1:
					SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_index_02, .5f);
						currentEffectTop = smallEffectTop;
						currentEffectBot = smallEffectBot;
						break;
				case 2:
					SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_index_03, .5f);
						currentEffectTop = mediumEffectTop;
						currentEffectBot = mediumEffectBot;
						break;
				case 3:
					SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_index_04, .5f); 
						currentEffectTop = mediumEffectTop;
						currentEffectBot = mediumEffectBot;
						break;
				case 4:
					SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_index_05, .5f);
						currentEffectTop = largeEffectTop;
						currentEffectBot = largeEffectBot;
						break;
				default:
						currentEffectTop = winnerEffecTop;
						currentEffectBot = winnerEffectBot;
						break;
				}
			}

			// If the progressive was inactive, the tier fields keep whatever hideEffect left in
			// them, and this block runs only when they are still set.
			if(currentAnimation != null && currentEffectTop != null && currentEffectBot != null) {
				if(!ForceOn) {
					currentAnimation.Play ("On");
					// newEffectTop and newEffectBot are cleared by hideEffect, so these copies are
					// made only when no previous copy is still referenced.
					if(newEffectTop == null) {
						newEffectTop = GameObject.Instantiate(currentEffectTop);
						newEffectTop.transform.parent = transform;
						newEffectTop.transform.localPosition = new Vector3(0,0,0);
						// The first assignment sets the position to zero, so y ends at spriteSize
						// / 2. For example, 150 puts the top copy at 75 and the bottom copy at
						// -75.
						newEffectTop.transform.localPosition = new Vector3(0, newEffectTop.transform.localPosition.y + (spriteSize / 2), 0);
						newEffectTop.SetActive(true);
					}
		
					if(newEffectBot == null) {
						newEffectBot = GameObject.Instantiate(currentEffectBot);
						newEffectBot.transform.parent = transform;
						newEffectBot.transform.localPosition = new Vector3(0,0,0);
						newEffectBot.transform.localPosition = new Vector3(0, newEffectBot.transform.localPosition.y - (spriteSize / 2), 0);
						newEffectBot.SetActive(true);
					}
				}
				else {
					currentAnimation.Play ("On");
				}
			}
		}
		
		/// <summary>
		/// Does nothing unless an effect was chosen and the progressive is still active on
		/// currentReel; otherwise all references stay as they are.
		/// </summary>
		public void hideEffect()
		{
			if(currentAnimation != null && currentEffectTop != null && currentEffectBot != null && MetaControllers.GetInstance().ProgressiveController.getIsProgressiveActiveOnReel( currentReel )) {
				currentAnimation.Play ("Off");
				// Turning off emission lets particles already in flight finish. Enabling
				// ObjectDestroyTimer then hands removal of each copy to that component. The bottom
				// copy is released only when a top copy exists.
				if(newEffectTop != null) {
					ParticleSystem[] particles = newEffectTop.GetComponentsInChildren<ParticleSystem>();
					foreach (ParticleSystem ps in particles)
					{
						ParticleSystem.EmissionModule em = ps.emission;
						em.enabled = false;
					}

					if(newEffectBot != null) {
						ParticleSystem[] bottomParticles = newEffectBot.GetComponentsInChildren<ParticleSystem>();
						foreach (ParticleSystem bps in bottomParticles)
						{
							ParticleSystem.EmissionModule em = bps.emission;
							em.enabled = false;
						}

						newEffectBot.GetComponent<ObjectDestroyTimer>().enabled = true;
					}

					newEffectTop.GetComponent<ObjectDestroyTimer>().enabled = true;
				}

				// Clearing all four references lets the next showEffect spawn fresh copies from
				// the newly chosen tier.
				currentEffectTop = null;
				currentEffectBot = null;
				newEffectTop = null;
				newEffectBot = null;
			}
		}
	}
}
