/*
 * Plays an effect: Apply instantiates the effect prefab under this object, then walks the new
 * hierarchy depth first. Along the way it swaps the sprite on each direct child named "Icon",
 * plays each Animation and marks each particle system with UnpausableEffect.
 */
using UnityEngine;

[System.Serializable]
public class CompUIEffectData
{

    public CompUIGameObject effectRoot;
    public AudioClip effectSound;
    public float waitTime;

    [HideInInspector]
    public CompUISprite ReplaceSprite;

    public CompUIEffectData ()
    {
    }

    /// <summary>
    /// Copies the field references; the pieces themselves are shared between both objects.
    /// </summary>
    public CompUIEffectData (CompUIEffectData data)
    {
        effectRoot = data.effectRoot;
        effectSound = data.effectSound;
        waitTime = data.waitTime;
        ReplaceSprite = data.ReplaceSprite;
    }
}


public class CompUIEffectController : CompUIBaseController
{
    public CompUIEffectData Data;

    public override void Create()
    {
    }

    public override void Apply()
    {
        Data.effectRoot.Apply(gameObject);
        if (Data.effectRoot.ReturnGameObject != null)
        {
            iterateIconsRecursive(Data.effectRoot.ReturnGameObject);
        }
    }

    public void playSoundEffect()
    {
        if (Data.effectSound != null)
        {
            // Each call adds a new AudioSource to the object and plays the clip once on it.
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.PlayOneShot(Data.effectSound);           
        }
    }

    public void iterateIconsRecursive(GameObject go)
    {
        GameObject icon = null;
        // FindChild looks only at direct children. The Icon child is also visited again later by
        // the recursion.
        var objTransform = go.transform.FindChild("Icon");
        if(objTransform != null)
        {
            icon = objTransform.gameObject;
        }

        if(icon != null)
        {
            if (icon.GetComponent<SpriteRenderer>() == null)
            {
                icon.AddComponent<SpriteRenderer>();
            }
            
            // The sprite is applied after the SpriteRenderer is ensured, since CompUISprite writes
            // to that renderer.
            Data.ReplaceSprite.Apply(icon);
        }

        if (go.GetComponent<Animation>() != null)
        {
            Animation anim = go.GetComponent<Animation>();
            anim.Play();
        }

        if (go.GetComponent<ParticleSystem>() != null)
        {
            // The check keeps UnpausableEffect from being added twice to one object.
            if(go.GetComponent<UnpausableEffect>() == null)
            {
                go.AddComponent<UnpausableEffect>();
            }            
        }

        for (int i = 0; i < go.transform.childCount; ++i)
        {
            iterateIconsRecursive(go.transform.GetChild(i).gameObject);
        }
    }
}
