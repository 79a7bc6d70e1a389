/*
 * Loads a visual effect from an asset bundle path and controls it afterwards. BuildEffect and
 * BuildAnchoredEffect first destroy any previous effect, then build a new one through
 * GameObjectUtilities. The new effect goes either under ParentObject at Offset or to a nine-point
 * screen anchor, and a callback stores it in EffectObject. The other operations act on that stored
 * object: they switch its active flag, toggle emission on its root particle system, or change the
 * _TintColor alpha of every particle system in its hierarchy, either at once or as a timed fade.
 * Alpha changes spread through the hierarchy by starting one coroutine per particle system and one
 * per child subtree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using UnityEngine;

namespace GameEngine2.Strategies
{
	public abstract class AEffectPlayerStrategy : AViewStrategy
	{
		public abstract IEnumerator BuildEffect();
		public abstract IEnumerator BuildAnchoredEffect();
		public abstract void ClearEffect();
		public abstract void SetVisibility(string[] parameters);
		public abstract void SetEmission(string[] parameters);
		public abstract IEnumerator SetAlpha(string[] parameters);
		public abstract IEnumerator Fade(string[] parameters);
		
		#region Properties

		public virtual GameObject EffectObject { get; set; }

		public virtual string BundleName { get; set; }

		public virtual string PathName { get; set; }
		
		public virtual string AnchorLocationName { get; set; }
		
		public virtual GameObject ParentObject { get; set; }
		
		public virtual Vector3 Offset { get; set; }

		#endregion
	}

	public class EffectPlayerStrategy : AEffectPlayerStrategy
	{
		protected GameObject effectObject;
		/// <summary>
		/// Default bundle name passed to GameObjectUtilities when no other bundle is configured.
		/// </summary>
		protected string bundleName = "main";
		protected string pathName = string.Empty;
		protected string anchorLocationName = string.Empty;
		protected GameObject parentObject;
		protected Vector3 offset = Vector3.zero;
		
		public EffectPlayerStrategy ()
		{
		}
		
		#region Private Methods
		
		/// <summary>
		/// Walks direct children and starts one coroutine per particle system and one recursive
		/// walk per child that has children of its own, so every descendant is reached. Because
		/// StartCoroutine runs each routine up to its first yield, all tints are set before this
		/// call yields.
		/// </summary>
		protected IEnumerator SetChildrenAlpha (GameObject gameObject, float alpha)
		{
			foreach (Transform childTransform in gameObject.transform)
			{
				var particleSystem = childTransform.GetComponent<ParticleSystem>();
				if (particleSystem != null)
				{
					StartCoroutine(SetParticleSystemAlpha(particleSystem, alpha));
				}
                
				if (childTransform.childCount > 0)
				{
					StartCoroutine(SetChildrenAlpha(childTransform.gameObject, alpha));
				}
			}
			
			yield return null;
		}

		protected IEnumerator SetParticleSystemAlpha (ParticleSystem particleSystem, float alpha)
		{
			if (particleSystem == null)
			{
				yield break;
			}
			
			Renderer renderer = particleSystem.GetComponent<Renderer>();
			if (renderer == null)
			{
				yield break;
			}
			
			// Reading renderer.material gives this renderer its own material instance, so the tint
			// change does not touch a shared material asset.
			Material particleSystemMaterial = renderer.material;
			if (particleSystemMaterial == null)
			{
				yield break;
			}
			
			// Only alpha comes from the caller; red, green and blue are fixed at 0.5, which
			// replaces any earlier tint colour.
			Color newAlphaColor = new Color(0.5f,0.5f,0.5f,alpha);
			particleSystemMaterial.SetColor("_TintColor", newAlphaColor);
			yield return null;
		}

		/// <summary>
		/// Same traversal as SetChildrenAlpha, but every particle system gets its own fade
		/// coroutine, and all of them run side by side over the same duration.
		/// </summary>
		protected IEnumerator FadeChildren (GameObject gameObject, float duration, float startingAlpha, float endingAlpha)
		{
			foreach (Transform childTransform in gameObject.transform)
			{
				var particleSystem = childTransform.GetComponent<ParticleSystem>();
				if (particleSystem != null)
				{
					StartCoroutine(FadeParticleSystem(particleSystem, duration, startingAlpha, endingAlpha));
				}
				
				if (childTransform.childCount > 0)
				{
					StartCoroutine(FadeChildren(childTransform.gameObject, duration, startingAlpha, endingAlpha));
				}
			}
			
			yield return null;
		}
		
		protected IEnumerator FadeParticleSystem (ParticleSystem particleSystem, float duration, float startingAlpha, float endingAlpha)
		{
			if (particleSystem == null)
			{
				yield break;
			}
			
			Renderer renderer = particleSystem.GetComponent<Renderer>();
			if (renderer == null)
			{
				yield break;
			}
			
			Material particleSystemMaterial = renderer.material;
			if (particleSystemMaterial == null)
			{
				yield break;
			}
			
			Color newAlphaColor = new Color(0.5f,0.5f,0.5f,startingAlpha);
			
			// Progress is measured with Time.time, so the fade follows scaled game time. Example:
			// with duration 2 and alpha 0 to 1, after 0.5 s elapsed t is 0.25 and alpha is 0.25.
			float startingTime = Time.time;
			float deltaTime = 0;
			// A duration of 0 or less skips the loop and goes straight to the ending alpha.
			while (deltaTime < duration)
			{
				float alpha = Mathf.Lerp(startingAlpha, endingAlpha, deltaTime / duration);
				newAlphaColor.a = alpha;
				particleSystemMaterial.SetColor("_TintColor", newAlphaColor);
				yield return null;
				float currentTime = Time.time;
				deltaTime = currentTime - startingTime;
			}
			
			// Writes the exact ending alpha, because the last loop step used a fraction below 1.
			newAlphaColor.a = endingAlpha;
			particleSystemMaterial.SetColor("_TintColor", newAlphaColor);
		}
		
		#endregion

		#region Properties

		public override GameObject EffectObject
		{
		    get { return effectObject; }
		    set { effectObject = value; }
		}

		public override string BundleName
		{
		    get { return bundleName; }
		    set { bundleName = value; }
		}

		public override string PathName
		{
		    get { return pathName; }
		    set { pathName = value; }
		}
		
		public override string AnchorLocationName
		{
		    get { return anchorLocationName; }
		    set { anchorLocationName = value; }
		}

		public override GameObject ParentObject
		{
		    get { return parentObject; }
		    set { parentObject = value; }
		}

		public override Vector3 Offset
		{
		    get { return offset; }
		    set { offset = value; }
		}
		
		#endregion

		#region IEnumerator Methods

		public override IEnumerator BuildEffect()
		{
			// Destroys the previous effect first so that a rebuild does not leave two effects
			// alive.
			ClearEffect();
			// The callback replaces EffectObject only when a non-null object comes back, so a null
			// result leaves the field unchanged.
			yield return GameObjectUtilities.BuildGameObject(
				BundleName,
				PathName,
                returnValue =>
                {
                    if (returnValue != null)
                    {
                        EffectObject = returnValue;
                    }
                }, 
				ParentObject, 
				offset,
				GameObjectUtilities.LAYER.PLAYER_UI_CAMERA);
		}
		
		public override IEnumerator BuildAnchoredEffect()
		{
			ClearEffect();
			NinePointAnchor.Location location = NinePointAnchor.Location.MiddleCenter;
			try
			{
				// The parse ignores case, so "middlecenter" matches MiddleCenter. An unknown name
				// throws ArgumentException and the default MiddleCenter is kept. A null name is
				// also caught, because ArgumentNullException derives from ArgumentException.
				location = (NinePointAnchor.Location)Enum.Parse(typeof(NinePointAnchor.Location), AnchorLocationName, true);
			}
			catch (ArgumentException)
			{
				// Value not found in Enum NinePointAnchor.Location, so default is used instead
				Trace.TraceError("BuildAnchoredEffect: [" + AnchorLocationName + "] not found in Enum NinePointAnchor.Location. Efect path: [" + PathName + "].");
			}
			
			// Unlike BuildEffect, placement comes from the screen anchor plus Offset, and
			// ParentObject is not used.
			yield return GameObjectUtilities.BuildAndAnchorGameObject(
				BundleName,
				PathName,
                returnValue =>
                {
                    if (returnValue != null)
                    {
                        EffectObject = returnValue;
                    }
                }, 
				location,
				offset,
				GameObjectUtilities.LAYER.PLAYER_UI_CAMERA);
		}

		public override void ClearEffect()
		{
			if (EffectObject != null)
			{
				// Destroy takes effect at the end of the frame, and the EffectObject reference
				// itself is not cleared here.
				UnityEngine.Object.Destroy(EffectObject);
			}
		}

		public override void SetVisibility(string[] parameters)
		{
			// Only the exact lowercase string "true" shows the effect; "True" or any other value
			// hides it.
			bool enable = (parameters[0] == "true");
			if (EffectObject != null)
			{
				EffectObject.SetActive(enable);
			}
	    }
		
		public override void SetEmission(string[] parameters)
		{
			// Only the particle system on the effect's root is changed, so child systems keep
			// their own emission setting.
			bool enableEmission = (parameters[0] == "true");
			if (EffectObject != null)
			{
				var particleSystem = effectObject.transform.GetComponent<ParticleSystem>();
				if (particleSystem != null)
				{
                    // The emission module is a struct whose setters write straight to the particle
                    // system, so setting the local copy takes effect.
                    var emissionModule = particleSystem.emission;
					emissionModule.enabled = enableEmission;
				}
			}
		}

		public override IEnumerator SetAlpha(string[] parameters)
		{
			if (EffectObject == null)
			{
				yield break;
			}
			
			// Set defaults
			float alpha = 0f;
			
			// Setup parameters
			if (parameters.Length > 0)
			{
				// Parsing with the invariant culture reads "0.5" the same way on every device
				// locale; a non-numeric value throws before any alpha changes. With no parameters,
				// alpha stays 0, which is fully transparent.
				alpha = (float.Parse(parameters[0], CultureInfo.InvariantCulture));
			}
			
			var particleSystem = effectObject.transform.GetComponent<ParticleSystem>();
			if (particleSystem != null)
			{
				StartCoroutine(SetParticleSystemAlpha(particleSystem, alpha));
			}
			
			// The root is handled separately because the child walk starts below it.
			if (effectObject.transform.childCount > 0)
			{
				StartCoroutine(SetChildrenAlpha(effectObject, alpha));
			}
			
			yield return null;
		}
		
		public override IEnumerator Fade(string[] parameters)
		{
			if (EffectObject == null)
			{
				yield break;
			}
			
			// Set defaults
			float duration = 0f;
			// With no parameters, duration 0 sets every alpha straight to 1.
			float startingAlpha = 0f;
			float endingAlpha = 1.0f;

			// Setup parameters
			if (parameters.Length > 0)
			{
				// Parameters are positional: "1.5", "1", "0" fades from opaque to transparent over
				// 1.5 seconds.
				duration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
			}
			if (parameters.Length > 1)
			{
				startingAlpha = float.Parse(parameters[1], CultureInfo.InvariantCulture);
			}
			if (parameters.Length > 2)
			{
				endingAlpha = float.Parse(parameters[2], CultureInfo.InvariantCulture);
			}
			
			var particleSystem = effectObject.transform.GetComponent<ParticleSystem>();
			if (particleSystem != null)
			{
				StartCoroutine(FadeParticleSystem(particleSystem, duration, startingAlpha, endingAlpha));
			}
			
			if (effectObject.transform.childCount > 0)
			{
				StartCoroutine(FadeChildren(effectObject, duration, startingAlpha, endingAlpha));
			}
			
			// Waits the fade duration so a caller yielding on Fade resumes about when the started
			// fades finish.
			yield return new WaitForSeconds(duration);
		}
		#endregion 
		
	}
}
