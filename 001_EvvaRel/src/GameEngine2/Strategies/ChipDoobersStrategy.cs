using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Builds burst and return effects at given positions and keeps them in objectClearList until
	/// ClearEffects destroys them.
	/// </summary>
	public class ChipDoobersStrategy : AChipDoobersStrategy
	{
		// This array holds references to all the objects that
		// need to be cleaned up after we are done with this
		// particular doober effect. This prevents memory leakage.
		protected List<GameObject> objectClearList = new List<GameObject>();

		protected string bundleName = "main";

		protected string dooberBurstEffectPathName = "prefabs/widgets/Doober_Starting_Burst";
		protected string doobersReturnEffectPathName = "prefabs/widgets/Doobers_Return";

		protected float duration = 3.0f;

		public ChipDoobersStrategy()
		{
		}

		protected void CreateWinDooberEffect(Vector3 worldPos, float numOfParticles)
		{
			StartCoroutine(coCreateWinDooberEffect(worldPos, numOfParticles));
		}

		protected IEnumerator coCreateWinDooberEffect(Vector3 position, float numOfParticles)
		{
			GameObject dooberBurst = null;
			GameObject doobersReturn = null;

			// The effects are built one after another; each callback fills its local only when the
			// build returns an object, so a failed build leaves it null and skips its setup.
			yield return GameObjectUtilities.BuildGameObject(BundleName, DooberBurstEffectPathName, delegate(GameObject returnValue){
				if (returnValue != null)
					dooberBurst = returnValue;
			}, null, position, GameObjectUtilities.LAYER.MECHANICAL);

			yield return GameObjectUtilities.BuildGameObject(BundleName, DoobersReturnEffectPathName, delegate(GameObject returnValue){
				if (returnValue != null)
					doobersReturn = returnValue;
			}, null, position, GameObjectUtilities.LAYER.MECHANICAL);

			if (dooberBurst != null) 
			{
				// Do not delay this particle effect at all, we want it to start as soon as called
				ParticleSystem[] particleSystems = dooberBurst.GetComponentsInChildren<ParticleSystem>(true);

				if (particleSystems != null)
				{
					foreach (ParticleSystem particleSys in particleSystems)
					{
						// Zeroing the start delay makes each child system emit on the same frame
						// as Play instead of after the prefab's authored delay.
						particleSys.startDelay = 0.0f;
						particleSys.Play();	// Ok to restart particle emission from start
					}
				}

				AddObjectToClearList(dooberBurst);

			}

			if (doobersReturn != null) 
			{
				DooberFlyAnimationScriptBase dooberFlyAnimationScript = doobersReturn.GetComponent<DooberFlyAnimationScriptBase>();
				if (dooberFlyAnimationScript != null)
				{
					// We don't need a claim id for this doobersReturn effect
					dooberFlyAnimationScript.setClaimId(int.MinValue);

					if (dooberFlyAnimationScript != null)
					{
						// Set emission amount
						dooberFlyAnimationScript.SetNumberOfParticles(numOfParticles);
						// No start wait, so the chips fly as soon as the burst plays.
						dooberFlyAnimationScript.TimeWaitOnStart = 0.0f;
					}
				}

				AddObjectToClearList(doobersReturn);
			}

		}

		protected void AddObjectToClearList(GameObject objectToAdd)
		{
			if (objectToAdd != null)
			{
				objectClearList.Add(objectToAdd);

			}
		}

		#region abstract Properties

		public override string BundleName
		{
			get {
				return bundleName;
			}
			set {
				bundleName = value;
			}
		}

		public override string DooberBurstEffectPathName
		{
			get {
				return dooberBurstEffectPathName;
			}
			set {
				dooberBurstEffectPathName = value;
			}
		}

		public override string DoobersReturnEffectPathName
		{
			get {
				return doobersReturnEffectPathName;
			}
			set {
				doobersReturnEffectPathName = value;
			}
		}

		public override float Duration
		{
			get {
				return duration;
			}
			set {
				duration = value;
			}
		}

		#endregion

		#region abstract Methods

		/// <summary>
		/// Plays a doober effect at each of the given positions in turn,
		/// then waits for Duration and clears the effects.
		/// </summary>
		///<param name="positions">the array of positions that will have doobers executed from.</param>
		///<param name="amount">the number of particles used for each doober.</param>
		public override IEnumerator DooberChips(Vector3[] positions, int amount)
		{
			for (int i = 0; i < positions.Length; i++)
			{
				// Waiting on each effect coroutine means positions are built in order, one after
				// another; an empty array goes straight to the Duration wait.
				yield return StartCoroutine(coCreateWinDooberEffect(positions[i], amount));
			}

			// Duration is counted from when the last effect was built, not from the first, so
			// earlier effects live longer than Duration.
			yield return new WaitForSeconds(Duration);
			ClearEffects();
		}

		/// <summary>
		/// Clears the effects old lingering effects.
		/// </summary>
		public override void ClearEffects()
		{

			if (objectClearList != null)
			{
				foreach(GameObject goItem in objectClearList)
				{
					if (goItem != null)
					{
						Destroy (goItem);
					}
				}

				// A fresh list rather than Clear, so the next DooberChips call starts empty even
				// if entries were already destroyed elsewhere.
				objectClearList = new List<GameObject>();
			}
		}
		#endregion
	}
}
