/*
 * Static helpers that turn emission off or on for every particle system on an object and its
 * active children. They activate the object itself first if it is inactive, and they ignore a null
 * object.
 */
using UnityEngine;

public class EffectsUtils 
{
    public static void DisableEmissionOnAllChildEffects(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        if (obj.activeSelf == false)
        {
            // Only activeSelf is checked, so an inactive parent still keeps this object inactive
            // in the hierarchy.
            obj.SetActive(true);
        }

        ParticleSystem[] pSystems = obj.GetComponentsInChildren<ParticleSystem>();
        if (pSystems == null)
        {
            return;
        }

        for (int id = 0; id < pSystems.Length; id++)
        {
            ParticleSystem.EmissionModule em = pSystems[id].emission;
            em.enabled = false;
        }
    }

    public static void EnableEmissionOnAllChildEffects(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        if (obj.activeSelf == false)
        {
            obj.SetActive(true);
        }

        ParticleSystem[] pSystems = obj.GetComponentsInChildren<ParticleSystem>();
        if (pSystems == null)
        {
            return;
        }

        for (int id = 0; id < pSystems.Length; id++)
        {
            ParticleSystem.EmissionModule em = pSystems[id].emission;
            em.enabled = true;
        }
    }
}
