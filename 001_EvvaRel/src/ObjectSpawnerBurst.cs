/*
 * Spawns randomized copies of the prefabs in objectsToSpawn as children of this transform, in up
 * to five timed bursts. On enable, a single timer coroutine waits spawnDelay and then starts one
 * burstObjects coroutine per burst slot, either once or again every systemDuration when loop is
 * set. Each spawned object gets a random position inside the shape box, plus random rotation,
 * scale, Rigidbody velocity, spin, drag and lifetime. Optional fades animate each renderer's
 * "_TintColor". On first enable, a copy of every particle-system prefab is attached under every
 * object in objectsToSpawn, so spawned copies include them.
 */
using UnityEngine;
using System.Collections;

public class ObjectSpawnerBurst : MonoBehaviour
{
    /// <summary>
    /// Length of one burst cycle in seconds, counted with WaitForSeconds. It must be above zero for
    /// anything to spawn. A slot whose activation time exceeds it is skipped.
    /// </summary>
    public float systemDuration = 1;
    public GameObject[] objectsToSpawn;
    /// <summary>
    /// Each entry is copied once under every object in objectsToSpawn, so 2 systems and 3 objects
    /// give 6 copies.
    /// </summary>
    public GameObject[] particleSystemsAttachedToObjects;
    public bool loop = false;
    /// <summary>
    /// Seconds accumulated from the TimeManager delta before the first burst. Any leftover is
    /// carried into the field timeIncrement.
    /// </summary>
    public float spawnDelay = 0;

    /// <summary>
    /// Each numbered pair is one burst: after activationTime seconds from the start of a cycle,
    /// spawn amount objects at once. An amount of 0 spawns nothing.
    /// </summary>
    public float burstActivationTime01 = 0;
    public int burstAmount01 = 1;

    public float burstActivationTime02 = 0;
    public int burstAmount02 = 0;

    public float burstActivationTime03 = 0;
    public int burstAmount03 = 0;

    public float burstActivationTime04 = 0;
    public int burstAmount04 = 0;

    public float burstActivationTime05 = 0;
    public int burstAmount05 = 0;

    /// <summary>
    /// Each min/max pair is fed to Random.Range once per spawned object, so equal values give a
    /// fixed result.
    /// </summary>
    public float minLifeTime = 1;
    public float maxLifeTime = 1;
    public float minSize = 1;
    public float maxSize = 1;
    public float minDragAmount = 0;
    public float maxDragAmount = 0;
    /// <summary>
    /// Half-extents of a box centred on this transform. With x = 2, local x falls anywhere in
    /// -2..2.
    /// </summary>
    public Vector3 shape = new Vector3(0,0,0);

    public float fadeInTime = 0;
    public float fadeOutTime = 0;

    public Vector3 minStartRotation = new Vector3(0,0,0);
    public Vector3 maxStartRotation = new Vector3(0,0,0);

    public Vector3 minDirectionVelocity = new Vector3(0,0,0);
    public Vector3 maxDirectionVelocity = new Vector3(0,0,0);

    public Vector3 minRotationVelocity = new Vector3(0,0,0);
    public Vector3 maxRotationVelocity = new Vector3(0,0,0);

    public bool useGravity = false;

    /// <summary>
    /// Used only as scratch inside spawnObjectRandomly.
    /// </summary>
    private int spawnObjectIndex = 0;
    private int numberOfParticleSystems = 0;

    /// <summary>
    /// Kept across disable and enable, so the spawn-delay timer resumes with any remainder left
    /// from the previous run.
    /// </summary>
    private float timeIncrement = 0;
    private int burstCounter = 0;
    /// <summary>
    /// Scratch copies of the current slot. burstObjects receives them by value, so overwriting them
    /// on the next slot does not affect bursts already started.
    /// </summary>
    private int amountCache = 0;
    private float activationTimeCache = 0;

    // Disable

    private bool particlesAdded = false;
    /// <summary>
    /// Handle for the running spawnTimer, cleared on disable so a later enable starts a fresh one.
    /// </summary>
    private Coroutine spawnRoutine;

    // Generic object spawner

    void OnEnable () {

        // Guards addParticles so particle copies are attached once per component lifetime, not on
        // every enable.
        if(!particlesAdded) {
            addParticles ();
            particlesAdded = true;
        }

        // The timer starts only on an enable that follows a disable, including the first one,
        // because spawnRoutine starts null.
        if(spawnRoutine == null) {
            spawnRoutine = StartCoroutine (spawnTimer ());
        }
    }

    /// <summary>
    /// Stops only the timer coroutine itself.
    /// </summary>
    void OnDisable() {
        if(spawnRoutine != null) {
            StopCoroutine (spawnRoutine);
            spawnRoutine = null;
        }
    }

    IEnumerator spawnTimer () {

        while (true) {
            // Example: spawnDelay 0.5 with frames of 0.2 accumulates 0.2, 0.4, 0.6, then breaks
            // and keeps 0.1 in timeIncrement.
            timeIncrement += TimeManager.GetInstance().DeltaTime;
            if(timeIncrement >= spawnDelay) {
                timeIncrement -= spawnDelay;
                break;
            }
            yield return null;
        }

        // burstCount finishes after one frame, so it only delays the first burst by a frame and
        // sets burstCounter.
        yield return StartCoroutine(burstCount ());

        if (loop) {

            while (true) {

                // With systemDuration 0 or below, this branch logs on every frame via the yield
                // below and never spawns.
                if(systemDuration > 0) {

                    // Burst slots are read in order from 1 up to 5; a slot with zero amount spawns nothing.
                    for(int i=1;i<=5;i++) {

                        switch(i) {

                            case 1:
                            amountCache = burstAmount01;
                            activationTimeCache = burstActivationTime01;
                            break;

                            case 2:
                            amountCache = burstAmount02;
                            activationTimeCache = burstActivationTime02;
                            break;

                            case 3:
                            amountCache = burstAmount03;
                            activationTimeCache = burstActivationTime03;
                            break;

                            case 4:
                            amountCache = burstAmount04;
                            activationTimeCache = burstActivationTime04;
                            break;

                            case 5:
                            amountCache = burstAmount05;
                            activationTimeCache = burstActivationTime05;
                            break;
                        }
                        // All five slot coroutines start in the same frame, and each times itself
                        // from this moment, so slots overlap rather than run in sequence.
                        StartCoroutine(burstObjects (amountCache,activationTimeCache));

                    }
                    // The next cycle begins systemDuration seconds later plus one frame from the
                    // yield below, even if a slot is still waiting.
                    yield return new WaitForSeconds (systemDuration);
                } else {
                    Debug.Log ("System Duration must be greater that zero (0)");
                }

                yield return null;
            }

        } else {

            // Non-loop mode runs the same five slots exactly once.
            if (systemDuration > 0) {

                for(int i=1;i<=5;i++) {

                    switch(i) {

                        case 1:
                        amountCache = burstAmount01;
                        activationTimeCache = burstActivationTime01;
                        break;

                        case 2:
                        amountCache = burstAmount02;
                        activationTimeCache = burstActivationTime02;
                        break;

                        case 3:
                        amountCache = burstAmount03;
                        activationTimeCache = burstActivationTime03;
                        break;

                        case 4:
                        amountCache = burstAmount04;
                        activationTimeCache = burstActivationTime04;
                        break;

                        case 5:
                        amountCache = burstAmount05;
                        activationTimeCache = burstActivationTime05;
                        break;
                    }
                    StartCoroutine(burstObjects (amountCache,activationTimeCache));
                }
                yield return new WaitForSeconds (systemDuration);
            } else {
                Debug.Log ("System Duration must be greater that zero (0)");
            }

        }

    }

    // Do burst counting

    IEnumerator burstCount () {
        // Counts the slots with a positive amount. For amounts 3, 0, 2, 0, 0 the result is 2.
        burstCounter = 0;

        if(burstAmount01 > 0) {
            burstCounter += 1;
        }
        if(burstAmount02 > 0) {
            burstCounter += 1;
        }
        if(burstAmount03 > 0) {
            burstCounter += 1;
        }
        if(burstAmount04 > 0) {
            burstCounter += 1;
        }
        if(burstAmount05 > 0) {
            burstCounter += 1;
        }

        yield return null;
    }

    // Spawn objects

    IEnumerator burstObjects (float amount, float waitDuration) {

        // Example: with systemDuration 1, a slot timed at 1.5 is ignored, while one timed at 1.0
        // still fires.
        if(systemDuration >= waitDuration) {
            float timeAdjustment = 0;

            while(true) {

                timeAdjustment += TimeManager.GetInstance().DeltaTime;

                // The comparison is >=, so a slot timed at 0 fires on its first frame.
                if(timeAdjustment >= waitDuration) {

                    // amount arrives as a float converted from the int slot value, so 4 spawns
                    // exactly four objects in one frame.
                    for(int i=0; i<amount;i++) {
                        spawnObjectRandomly ();
                    }
                    timeAdjustment -= waitDuration;
                    break;
                }

                yield return null;
            }
        }

    }

    // Spawn object randomly

    void spawnObjectRandomly () {

        // Random.Range with swapped bounds still returns a value between them, so negative shape
        // components also work.
        float x = Random.Range (-shape.x, shape.x);
        float y = Random.Range (-shape.y, shape.y);
        float z = Random.Range (-shape.z, shape.z);

        float rotationX = Random.Range (minStartRotation.x, maxStartRotation.x);
        float rotationY = Random.Range (minStartRotation.y, maxStartRotation.y);
        float rotationZ = Random.Range (minStartRotation.z, maxStartRotation.z);  

        float velocityX = Random.Range (minDirectionVelocity.x, maxDirectionVelocity.x); 
        float velocityY = Random.Range (minDirectionVelocity.y, maxDirectionVelocity.y); 
        float velocityZ = Random.Range (minDirectionVelocity.z, maxDirectionVelocity.z); 

        float angularVelocityX = Random.Range (minRotationVelocity.x, maxRotationVelocity.x); 
        float angularVelocityY = Random.Range (minRotationVelocity.y, maxRotationVelocity.y); 
        float angularVelocityZ = Random.Range (minRotationVelocity.z, maxRotationVelocity.z); 

        float size = Random.Range (minSize, maxSize);
        Vector3 scale = new Vector3 (size, size, size);
        float lifeTime = Random.Range (minLifeTime, maxLifeTime);
        Vector3 angularVelocity = new Vector3 (angularVelocityX, angularVelocityY, angularVelocityZ);
        Vector3 directionVelocity = new Vector3 (velocityX, velocityY, velocityZ);
        Vector3 spawnLocation = new Vector3 (x, y, z);
        Quaternion startRotation = Quaternion.Euler (rotationX, rotationY, rotationZ);
        float drag = Random.Range (minDragAmount, maxDragAmount);

        // The int overload excludes the upper bound, so the index is always valid for a non-empty
        // array.
        spawnObjectIndex = Random.Range (0, objectsToSpawn.Length);
        GameObject reference = objectsToSpawn [spawnObjectIndex];
        GameObject thisObject = Instantiate (reference);
        // Collected before fading starts, so fadeIn and fadeOutStart cover child renderers too.
        Renderer[] thisObjectsMaterials = thisObject.GetComponentsInChildren<Renderer> ();

        // Trail Renderer
        TrailRenderer[] thisObjectsTrailRenderers = thisObject.GetComponentsInChildren<TrailRenderer> ();
        foreach(TrailRenderer tr in thisObjectsTrailRenderers) {
            float initalW = tr.startWidth;
            float endW = tr.endWidth;
            // Trail widths follow the random uniform scale. A start width of 0.2 at size 1.5
            // becomes 0.3.
            float resultStartW = initalW * size;
            float resultEndW = endW * size;
            tr.startWidth = resultStartW;
            tr.endWidth = resultEndW;
        }

        // Fade in
        if(fadeInTime > 0) {
            foreach(Renderer rend in thisObjectsMaterials) {
                // Reading rend.material gives each renderer its own material instance, so fades on
                // one spawned object leave others unchanged.
                StartCoroutine (fadeIn (rend.material, fadeInTime));
            }
        }      

        // Apply transforms
        thisObject.transform.parent = transform;
        thisObject.transform.localPosition = spawnLocation;
        thisObject.transform.localRotation = startRotation;
        thisObject.transform.localScale = scale;
        // Each prefab needs a Rigidbody on its root, since these four lines set its velocity,
        // spin, drag and gravity directly.
        thisObject.GetComponent<Rigidbody> ().velocity = directionVelocity;
        thisObject.GetComponent<Rigidbody> ().angularVelocity = angularVelocity;
        thisObject.GetComponent<Rigidbody> ().drag = drag;
        thisObject.GetComponent<Rigidbody> ().useGravity = useGravity;

        // Fade out
        if(fadeOutTime > 0) {
            StartCoroutine (fadeOutStart (thisObjectsMaterials, lifeTime));
        }

        // The half-second margin lets a fade that ends at lifeTime finish before destruction.
        Destroy (thisObject, lifeTime + 0.5f);
    }

    public IEnumerator fadeOutStart (Renderer[] childObjectMaterails, float lifeTime) {

        // The fade is timed to end at lifeTime. Example: lifeTime 2 and fadeOutTime 0.5 start it
        // at 1.5 and finish near 2.0, with destruction at 2.5.
        yield return  new WaitForSeconds (lifeTime - fadeOutTime);
        foreach(Renderer mat in childObjectMaterails) {
            StartCoroutine (fadeOut (mat.material, fadeOutTime));
        }
    }

    // Generic fade in function
    public IEnumerator fadeIn (Material mat, float fadeTime) {

        float timeElapse = 0;

        //get the value of the alpha and rgb
        Color tintColor = mat.GetColor ("_TintColor");
        float alphaValue = tintColor.a;
        float redValue = tintColor.r;
        float greenValue = tintColor.g;
        float blueValue = tintColor.b;
        // Zeroing all channels first means the object appears from black and transparent instead
        // of flashing at full colour on its first frame.
        mat.SetColor ("_TintColor", new Color (0f, 0f, 0f, 0f));

        while (timeElapse < fadeTime) 
        {
            // t = elapsed / fadeTime rises from 0 toward 1. At 0.25 s into a 1 s fade, every
            // channel is a quarter of its stored value.
            float alpha = Mathf.Lerp (0, alphaValue, (timeElapse / fadeTime));
            float colorRed = Mathf.Lerp (0, redValue, (timeElapse / fadeTime));
            float colorGreen = Mathf.Lerp (0, greenValue, (timeElapse / fadeTime));
            float colorBlue = Mathf.Lerp (0, blueValue, (timeElapse / fadeTime));
            mat.SetColor ("_TintColor", new Color (colorRed, colorGreen, colorBlue, alpha));
            // Time comes from the TimeManager delta, so the fade follows the same clock as the
            // spawn timers.
            timeElapse += TimeManager.GetInstance().DeltaTime;
            yield return null;
        }

        //make sure it ends correctly
        mat.SetColor ("_TintColor", new Color (redValue, greenValue, blueValue, alphaValue));
    }

    // Generic fade out function
    public IEnumerator fadeOut (Material mat, float fadeTime) {


        float timeElapse = 0;

        //get the value of the alpha and rgb
        Color tintColor = mat.GetColor ("_TintColor");
        float alphaValue = tintColor.a;
        float redValue = tintColor.r;
        float greenValue = tintColor.g;
        float blueValue = tintColor.b;

        while (timeElapse < fadeTime) 
        {
            // This mirrors fadeIn, starting from the material's current tint. The final SetColor
            // below forces full black and transparent even if the last frame stopped short.
            float alpha = Mathf.Lerp (alphaValue, 0, (timeElapse / fadeTime));
            float colorRed = Mathf.Lerp (redValue, 0, (timeElapse / fadeTime));
            float colorGreen = Mathf.Lerp (greenValue, 0, (timeElapse / fadeTime));
            float colorBlue = Mathf.Lerp (blueValue, 0, (timeElapse / fadeTime));
            mat.SetColor ("_TintColor", new Color (colorRed, colorGreen, colorBlue, alpha));
            timeElapse += TimeManager.GetInstance().DeltaTime;
            yield return null;
        }

        //make sure it ends correctly
        mat.SetColor ("_TintColor", new Color (0f, 0f, 0f, 0f));

    }

    public void addParticles() {
        // The copies are parented to the entries of objectsToSpawn themselves, so every later
        // Instantiate of those objects includes them.
        numberOfParticleSystems = particleSystemsAttachedToObjects.Length;
        for(int i=0; i<numberOfParticleSystems; i++) {
            foreach(GameObject obj in objectsToSpawn) {
                GameObject newParticle  = Instantiate(particleSystemsAttachedToObjects[i]);
                newParticle.transform.parent = obj.transform;
                newParticle.transform.localPosition = Vector3.zero;
            }
        }
    }
}
