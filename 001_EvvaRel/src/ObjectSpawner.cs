/*
 * A script-driven particle emitter that spawns random prefab copies around this transform. Each
 * copy gets a Rigidbody with randomized velocity, spin, drag and size, plus optional fade-in,
 * fade-out and size-over-time. OnEnable creates a root holder object, attaches particle-system
 * copies to the templates on the first enable, and starts spawnTimer. spawnTimer waits spawnDelay,
 * then spawns at rate per second, either forever or for systemDuration. Per-object coroutines run
 * on this component and are keyed to the rolled lifetime; removeObject destroys each copy.
 * OnDisable destroys the holder with any world-space spawns under it and stops the spawn routine.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{
	public GameObject[] objectsToSpawn;

	public GameObject[] particleSystemsAttachedToObjects;

	public float systemDuration = 1f;

	public float spawnDelay;

	public bool loop = true;

	public float rate = 1f;

	public float minLifeTime = 1f;

	public float maxLifeTime = 1f;

	public float minDragAmount;

	public float maxDragAmount;

	public float minSize = 1f;

	public float maxSize = 1f;

	public bool useSizeOverTime;

	public float minStartSizePercentage;

	public float maxStartSizePercentage;

	public float minEndSizePercentage = 1f;

	public float maxEndSizePercentage = 1f;

	public float sizeOverTimeDurationPercentage = 0.5f;

	public Vector3 shape;

	public float fadeInTime;

	public float fadeOutTime;

	public Vector3 minStartRotation;

	public Vector3 maxStartRotation;

	public Vector3 minDirectionVelocity;

	public Vector3 maxDirectionVelocity;

	public Vector3 minRotationVelocity;

	public Vector3 maxRotationVelocity;

	public bool useGravity;

	public bool useWorldSpace;

	public bool useTargetObjectLocalSpace;

	public GameObject parentObjectHolder;

	private int spawnObjectIndex;

	private int numberOfParticleSystems;

	private float timeIncrement;

	private float systemTimer;

	private GameObject objHolder;

	private bool particlesAdded;

	private Coroutine spawnRoutine;

	private void OnEnable()
	{
		timeIncrement = 0f;
		// A fresh scene-root holder is made on each enable and destroyed on each disable.
		// World-space spawns are parented to it so they stop following the spawner.
		objHolder = new GameObject();
		objHolder.name = "ObjectHolder";
		objHolder.transform.localPosition = Vector3.zero;
		// Runs on the first enable only, so the templates carry one copy of every particle system.
		if (!particlesAdded)
		{
			addParticles();
			particlesAdded = true;
		}
		// Guard against running two spawn loops if OnEnable fires again before OnDisable cleared
		// the handle.
		if (spawnRoutine == null)
		{
			spawnRoutine = StartCoroutine(spawnTimer());
		}
	}

	private void OnDisable()
	{
		Object.Destroy(objHolder);
		if (spawnRoutine != null)
		{
			StopCoroutine(spawnRoutine);
			spawnRoutine = null;
		}
	}

	private IEnumerator spawnTimer()
	{
		while (true)
		{
			timeIncrement += TimeManager.GetInstance().DeltaTime;
			if (timeIncrement >= spawnDelay)
			{
				break;
			}
			yield return null;
		}
		timeIncrement -= spawnDelay;
		if (loop)
		{
			// The interval between spawns. For example, rate 10 gives 0.1 s, and rate 0 gives
			// infinity, so nothing spawns.
			float cachedRate = 1f / rate;
			while (true)
			{
				// Catch-up loop: with a 0.1 s interval, a 0.25 s frame plus 0.02 s carried over
				// spawns two objects and keeps 0.07 s.
				for (timeIncrement += TimeManager.GetInstance().DeltaTime; timeIncrement >= cachedRate; timeIncrement -= cachedRate)
				{
					spawnObjectRandomly();
				}
				// This branch never exits, so the systemDuration code below runs only when loop is
				// false.
				yield return null;
			}
		}
		systemTimer = 0f;
		float cachedRate2 = 1f / rate;
		while (systemTimer < systemDuration)
		{
			systemTimer += TimeManager.GetInstance().DeltaTime;
			timeIncrement += TimeManager.GetInstance().DeltaTime;
			// Unlike the looping branch, at most one object spawns per frame here, so long frames
			// at high rates spawn fewer.
			if (timeIncrement >= cachedRate2)
			{
				spawnObjectRandomly();
				timeIncrement -= cachedRate2;
			}
			yield return null;
		}
	}

	private void spawnObjectRandomly()
	{
		// shape gives half-extents, so each axis offset falls in [-shape, +shape] around the
		// spawner.
		float offsetX = Random.Range(0f - shape.x, shape.x);
		float offsetY = Random.Range(0f - shape.y, shape.y);
		float offsetZ = Random.Range(0f - shape.z, shape.z);
		float rotationX = Random.Range(minStartRotation.x, maxStartRotation.x);
		float rotationY = Random.Range(minStartRotation.y, maxStartRotation.y);
		float rotationZ = Random.Range(minStartRotation.z, maxStartRotation.z);
		float velocityX = Random.Range(minDirectionVelocity.x, maxDirectionVelocity.x);
		float velocityY = Random.Range(minDirectionVelocity.y, maxDirectionVelocity.y);
		float velocityZ = Random.Range(minDirectionVelocity.z, maxDirectionVelocity.z);
		float spinX = Random.Range(minRotationVelocity.x, maxRotationVelocity.x);
		float spinY = Random.Range(minRotationVelocity.y, maxRotationVelocity.y);
		float spinZ = Random.Range(minRotationVelocity.z, maxRotationVelocity.z);
		float size = Random.Range(minSize, maxSize);
		Vector3 scale = new Vector3(size, size, size);
		float lifeTime = Random.Range(minLifeTime, maxLifeTime);
		Vector3 angularVelocity = new Vector3(spinX, spinY, spinZ);
		Vector3 velocity = new Vector3(velocityX, velocityY, velocityZ);
		Vector3 position = new Vector3(offsetX, offsetY, offsetZ);
		Quaternion rotation = Quaternion.Euler(rotationX, rotationY, rotationZ);
		float drag = Random.Range(minDragAmount, maxDragAmount);
		// The integer overload excludes the upper bound, so the index covers every element of the
		// array.
		spawnObjectIndex = Random.Range(0, objectsToSpawn.Length);
		GameObject prefab = objectsToSpawn[spawnObjectIndex];
		GameObject spawned = Object.Instantiate(prefab);
		if (spawned.GetComponent<Rigidbody>() == null)
		{
			spawned.AddComponent<Rigidbody>();
		}
		Renderer[] renderers = spawned.GetComponentsInChildren<Renderer>(true);
		// Trail widths are multiplied by the rolled size so trails match the uniform scale. For
		// example, a start width of 0.2 at size 3 becomes 0.6.
		TrailRenderer[] trailRenderers = spawned.GetComponentsInChildren<TrailRenderer>(true);
		foreach (TrailRenderer trailRenderer in trailRenderers)
		{
			float startWidth = trailRenderer.startWidth;
			float endWidth = trailRenderer.endWidth;
			float scaledStartWidth = startWidth * size;
			float scaledEndWidth = endWidth * size;
			trailRenderer.startWidth = scaledStartWidth;
			trailRenderer.endWidth = scaledEndWidth;
		}
		if (fadeInTime > 0f)
		{
			foreach (Renderer renderer in renderers)
			{
				StartCoroutine(fadeIn(renderer.material, fadeInTime));
			}
		}
		// Parenting to the spawner first makes position, rotation and scale relative to it. A
		// later reparent keeps that world placement.
		spawned.transform.parent = base.transform;
		spawned.transform.localPosition = position;
		spawned.transform.localRotation = rotation;
		spawned.transform.localScale = scale;
		if (useWorldSpace)
		{
			// In world space the object is moved under the holder, so it keeps its spawn placement
			// but no longer moves with the spawner.
			spawned.transform.parent = objHolder.transform;
		}
		else if (useTargetObjectLocalSpace)
		{
			if (parentObjectHolder != null)
			{
				spawned.transform.parent = parentObjectHolder.transform;
			}
			else
			{
				Trace.TraceInformation("Apply a target game object for the spawned objects to attache to!");
			}
		}
		spawned.GetComponent<Rigidbody>().velocity = velocity;
		spawned.GetComponent<Rigidbody>().angularVelocity = angularVelocity;
		spawned.GetComponent<Rigidbody>().drag = drag;
		spawned.GetComponent<Rigidbody>().useGravity = useGravity;
		// lifeTime is shared by the fade-out, size-over-time and removal coroutines, so they line
		// up on one rolled value.
		if (fadeOutTime > 0f)
		{
			StartCoroutine(fadeOutStart(renderers, lifeTime));
		}
		if (useSizeOverTime)
		{
			// Out-of-range values are written back into the public fields, so the correction
			// persists for later spawns.
			if (minStartSizePercentage > 1f || minStartSizePercentage < 0f)
			{
				minStartSizePercentage = 0f;
				Trace.TraceInformation("'Minimun Start Size Percentage' can only be equal to a number between 0 and 1");
			}
			if (maxStartSizePercentage > 1f || maxStartSizePercentage < 0f)
			{
				maxStartSizePercentage = 1f;
				Trace.TraceInformation("'Maximum Start Size Percentage' can only be equal to a number between 0 and 1");
			}
			if (minEndSizePercentage > 1f || minEndSizePercentage < 0f)
			{
				minEndSizePercentage = 0f;
				Trace.TraceInformation("'Minimum End Size Percentage' can only be equal to a number between 0 and 1");
			}
			if (maxEndSizePercentage > 1f || maxEndSizePercentage < 0f)
			{
				maxEndSizePercentage = 1f;
				Trace.TraceInformation("'Maximum End Size Percentage' can only be equal to a number between 0 and 1");
			}
			if (sizeOverTimeDurationPercentage > 1f || sizeOverTimeDurationPercentage < 0f)
			{
				sizeOverTimeDurationPercentage = 1f;
				Trace.TraceInformation("'Size Over TimeDuration Percentage' can only be equal to a number between 0 and 1");
			}
			float startSize = Random.Range(minStartSizePercentage, maxStartSizePercentage);
			float endSize = Random.Range(minEndSizePercentage, maxEndSizePercentage);
			// The size change takes this fraction of the lifetime. For example, 0.5 of a 4 s life
			// means the object reaches its end size at 2 s.
			float overTime = lifeTime * sizeOverTimeDurationPercentage;
			StartCoroutine(sizeOverTime(spawned, startSize, endSize, overTime));
		}
		else
		{
			spawned.transform.localScale = scale;
		}
		// Activated only after setup, so templates can stay inactive while their copies appear
		// fully configured.
		spawned.SetActive(true);
		StartCoroutine(removeObject(spawned, lifeTime));
	}

	public IEnumerator fadeOutStart(Renderer[] childObjectMaterails, float lifeTime)
	{
		float timer = 0f;
		while (true)
		{
			timer += TimeManager.GetInstance().DeltaTime;
			// The fade starts so it ends at lifeTime. If fadeOutTime is at least lifeTime, the
			// threshold is zero or less and the fade starts after the first frame.
			if (timer >= lifeTime - fadeOutTime)
			{
				break;
			}
			yield return null;
		}
		foreach (Renderer renderer in childObjectMaterails)
		{
			StartCoroutine(fadeOut(renderer.material, fadeOutTime));
		}
	}

	public IEnumerator sizeOverTime(GameObject obj, float startSize, float endSize, float overTime)
	{
		if (obj == null)
		{
			Trace.TraceError("sizeOverTime -- incoming obj is null");
		}
		float timeElapse = 0f;
		// The end scale is taken from the scale before the start factor is applied. For example, a
		// scale of 2 with start 0.5 and end 1 grows from 1 back to 2.
		Vector3 cachedSize = obj.transform.localScale;
		float objEndX = cachedSize.x * endSize;
		float objEndY = cachedSize.y * endSize;
		float objEndZ = cachedSize.z * endSize;
		obj.transform.localScale *= startSize;
		Vector3 objScale = obj.transform.localScale;
		float objStartX = objScale.x;
		float objStartY = objScale.y;
		float objStartZ = objScale.z;
		// An overTime of zero skips the loop and sets the end scale at once.
		while (timeElapse < overTime)
		{
			float scaleX = Mathf.Lerp(objStartX, objEndX, timeElapse / overTime);
			float scaleY = Mathf.Lerp(objStartY, objEndY, timeElapse / overTime);
			float scaleZ = Mathf.Lerp(objStartZ, objEndZ, timeElapse / overTime);
			objScale = new Vector3(scaleX, scaleY, scaleZ);
			if (obj == null)
			{
				Trace.TraceError("sizeOverTime, inside timeElapse while loop, obj is null, so not setting!");
				yield return null;
				continue;
			}
			obj.transform.localScale = objScale;
			timeElapse += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}
		if (obj == null)
		{
			Trace.TraceError("sizeOverTime -- after timeElapse while loop, obj is null, so not setting");
			yield break;
		}
		objScale = new Vector3(objEndX, objEndY, objEndZ);
		obj.transform.localScale = objScale;
	}

	public IEnumerator fadeIn(Material mat, float fadeTime)
	{
		float timeElapse = 0f;
		Color tintColor = mat.GetColor("_TintColor");
		float alphaValue = tintColor.a;
		float redValue = tintColor.r;
		float greenValue = tintColor.g;
		float blueValue = tintColor.b;
		// The tint goes fully transparent first so the object does not flash at full alpha before
		// the fade starts.
		mat.SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
		while (timeElapse < fadeTime)
		{
			// Only alpha ramps. The original RGB is restored on the first loop frame and kept
			// throughout.
			float alpha = Mathf.Lerp(0f, alphaValue, timeElapse / fadeTime);
			mat.SetColor("_TintColor", new Color(redValue, greenValue, blueValue, alpha));
			timeElapse += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}
		mat.SetColor("_TintColor", new Color(redValue, greenValue, blueValue, alphaValue));
	}

	public IEnumerator fadeOut(Material mat, float fadeTime)
	{
		float timeElapse = 0f;
		Color tintColor = mat.GetColor("_TintColor");
		float alphaValue = tintColor.a;
		float redValue = tintColor.r;
		float greenValue = tintColor.g;
		float blueValue = tintColor.b;
		while (timeElapse < fadeTime)
		{
			float alpha = Mathf.Lerp(alphaValue, 0f, timeElapse / fadeTime);
			mat.SetColor("_TintColor", new Color(redValue, greenValue, blueValue, alpha));
			timeElapse += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}
		// Ends at alpha zero, even if the final frame's ratio stopped short of 1.
		mat.SetColor("_TintColor", new Color(redValue, greenValue, blueValue, 0f));
	}

	/// <summary>
	/// Destroys the object half a second after t, then ends.
	/// </summary>
	public IEnumerator removeObject(GameObject obj, float t)
	{
		// Counted on TimeManager's DeltaTime, like the fade and size coroutines.
		float timer = 0f;
		while (true)
		{
			timer += TimeManager.GetInstance().DeltaTime;
			if (timer >= t + 0.5f)
			{
				Object.Destroy(obj);
				yield break;
			}
			yield return null;
		}
	}

	public void addParticles()
	{
		// Each particle prefab is copied once under every spawn template, for example two systems
		// times three templates gives six copies. Spawned instances carry them as children.
		numberOfParticleSystems = particleSystemsAttachedToObjects.Length;
		for (int i = 0; i < numberOfParticleSystems; i++)
		{
			foreach (GameObject spawnTemplate in objectsToSpawn)
			{
				GameObject particles = Object.Instantiate(particleSystemsAttachedToObjects[i]);
				particles.transform.parent = spawnTemplate.transform;
				particles.transform.localPosition = Vector3.zero;
			}
		}
	}
}
