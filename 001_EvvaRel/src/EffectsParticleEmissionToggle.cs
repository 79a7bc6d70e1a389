/*
 * Turns emission on or off for every listed particle system when the public emit flag changes. The
 * flag is checked each frame, but the systems are only touched on a change.
 */
using UnityEngine;

public class EffectsParticleEmissionToggle : MonoBehaviour 
{
    public ParticleSystem[] toggleEmissionOnThese;
    public bool emit = true;
    ParticleSystem.EmissionModule emissionModule;
    bool emitting;

    void Start()
    {
        // Starting opposite to emit forces the first Update to apply the current setting.
        emitting = !emit;
    }

    void Update()
    {
        if (emit && !emitting)
        {
            emitting = true;
            setEmission(emitting);
        }
        else if (!emit && emitting)
        {
            emitting = false;
            setEmission(emitting);
        }
    }

    void setEmission(bool value)
    {
        foreach (ParticleSystem ps in toggleEmissionOnThese)
        {
            emissionModule = ps.emission;
            emissionModule.enabled = value;
        }
    }
}
