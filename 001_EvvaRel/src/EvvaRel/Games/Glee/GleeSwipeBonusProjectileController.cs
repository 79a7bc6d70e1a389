/*
 * Spawns each thrown projectile by cloning one of three hidden template objects, and counts how
 * many are in flight so the game controller can wait between waves. Each projectile later reports
 * back. A swipe credits the hit through the game controller, and reaching a target knocks that
 * musketeer back. Each throw raises the in-flight count, and the removed, collided and swiped
 * callbacks each lower it.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Glee {
    public class GleeSwipeBonusProjectileController : MonoBehaviour 
	{
		public GleeProjectile watermelon;
		public GleeProjectile cabbage;
		public GleeProjectile tomato;
		
		protected int projectilesInFlight = 0;
		
		protected GleeSwipeBonusMusketeerController muskController;
		protected GleeSwipeBonusSubView bonusSubview;
		protected GleeSwipeBonusGameController gameController;
		
		void Start() 
		{
			muskController = GetComponent<GleeSwipeBonusMusketeerController>();
			bonusSubview = GetComponent<GleeSwipeBonusSubView>();
			gameController = GetComponent<GleeSwipeBonusGameController>();
			
			
			// The templates stay hidden; only their clones are thrown.
			watermelon.gameObject.SetActive(false);
			tomato.gameObject.SetActive(false);
			cabbage.gameObject.SetActive(false);
		}
		
		
		void Update() { }
		
	
		public IEnumerator ThrowNextProjectile(ProjectileType btype, int bCredits, int wave, int drop)
		{
			// The target may be null, in which case the projectile is thrown with no target.
			GameObject target = muskController.GetTarget();
			GameObject projToThrow = null;
			switch(btype)
			{
			case ProjectileType.TOMATO:
				// The clone is given the name the raycast selection checks for when detecting a
				// swipe, and it is parented beside its template.
				projToThrow = Instantiate(tomato.gameObject);
				projToThrow.name = "tomato";
				projToThrow.transform.parent = tomato.transform.parent;
				break;
			case ProjectileType.WATERMELON:
				projToThrow = Instantiate(watermelon.gameObject);
				projToThrow.name = "watermelon";
				projToThrow.transform.parent = watermelon.transform.parent;
				break;
			case ProjectileType.CABBAGE:
				projToThrow = Instantiate(cabbage.gameObject);
				projToThrow.name = "cabbage";
				projToThrow.transform.parent = cabbage.transform.parent;
				break;
			}	
			
			// Credits, wave and drop travel with the projectile so that a later swipe can report
			// them back for the duplicate check.
			projToThrow.GetComponent<GleeProjectile>().SetControllers(this);
			projToThrow.GetComponent<GleeProjectile>().SetChipValue(bCredits);
			projToThrow.GetComponent<GleeProjectile>().SetWave(wave);
			projToThrow.GetComponent<GleeProjectile>().SetDrop(drop);
			projToThrow.GetComponent<GleeProjectile>().Throw(target);
			projectilesInFlight++;
			yield return null;
		}
		
		public int GetProjectilesInFlight()
		{
			return projectilesInFlight;
		}
		
		public void ProjectileRemoved(GleeProjectile bo)
		{
			projectilesInFlight--;
			bo.gameObject.SetActive(false);
		}
		
		public void ProjectileCollidedWithTarget(GleeProjectile bo)
		{
			GameObject target = bo.GetTarget();
			Vector3 effectLocalPos = bo.gameObject.transform.localPosition;
			
			int val = bo.GetChipValue();
			// A collision counts against a musketeer only when there was a target and the
			// projectile is worth credits.
			if(target != null && val > 0)
			{
				switch(bo.type)
				{
				case ProjectileType.CABBAGE:
					bonusSubview.AddEffectToPosition(bonusSubview.cabbageCollideEffect, effectLocalPos);
					muskController.KnockBack(target);
					bo.gameObject.SetActive(false);
					break;
				case ProjectileType.TOMATO:
					bonusSubview.AddEffectToPosition(bonusSubview.tomatoCollideEffect, effectLocalPos);
					muskController.KnockBack(target);
					bo.gameObject.SetActive(false);
					break;
				case ProjectileType.WATERMELON:
					bonusSubview.AddEffectToPosition(bonusSubview.watermelonCollideEffect, effectLocalPos);
					muskController.KnockBack(target);
					bo.gameObject.SetActive(false);
					break;
				default :
					break;
				}	
				
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"),SoundList.SFX_glee_tomato_hit_fall,0.5f,0f,false);
			}			
			projectilesInFlight--;
		}
		
		public void ProjectileSwiped(GleeProjectile bo)
		{
			
			Vector3 effectLocalPos = bo.gameObject.transform.localPosition;
			switch(bo.type)
			{
			case ProjectileType.CABBAGE:
				bonusSubview.AddEffectToPosition(bonusSubview.cabbageHitEffect, effectLocalPos);
				break;
			case ProjectileType.TOMATO:
				bonusSubview.AddEffectToPosition(bonusSubview.tomatoHitEffect, effectLocalPos);
				break;
			case ProjectileType.WATERMELON:
				bonusSubview.AddEffectToPosition(bonusSubview.watermelonHitEffect, effectLocalPos);
				break;
			default :
				break;
			}	
						
			gameController.AcknowledgeHit(bo.GetChipValue(), bo.GetWave(), bo.GetDrop(),effectLocalPos);
			StartCoroutine(bo.RemoveCollidedTomato());
			
			// Random.Range with integers excludes the upper bound, so randInt is 1 to 3. It picks
			// one of three consecutive sound entries starting at the throw-only sound.
			int randInt = Random.Range(1,4);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"),(SoundList)((int)SoundList.SFX_glee_tomato_throw_only+(randInt-1)),0.5f,0f,false);
			projectilesInFlight--;
		}
	}
}
