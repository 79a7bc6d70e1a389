using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the lobby's menu cards: the art sprites under "Top" (Background, Foreground), the
/// lock shown on locked cards ("Locks"), sprites made at run time from downloaded textures, and
/// loading the card's layout data from its bundle. Once the card is destroyed IsDestroyed is
/// true and OnDestroyed has let go of the run-time sprites.
/// </summary>
public class MenuCardV2 : MonoBehaviour, IDestroyable
{
    public static Color COLOR_LOCKED = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static Color COLOR_UNLOCKED = Color.white;

    protected tk2dSprite foreground = null;
    protected tk2dSprite background = null;
    protected Transform locks = null;
    protected List<tk2dSprite> spritesFromTextures = null;

    private bool destroyed = false;

    protected virtual void Awake()
    {
        foreground = FindSprite("Top/Foreground");
        background = FindSprite("Top/Background");
        locks = transform.Find("Locks");
    }

    private tk2dSprite FindSprite(string path)
    {
        Transform child = transform.Find(path);
        return child != null ? child.GetComponent<tk2dSprite>() : null;
    }

    protected virtual void OnDestroy()
    {
        destroyed = true;
        OnDestroyed();
    }

    public virtual void OnDestroyed()
    {
        DestroyDynamicSprites();
    }

    public bool IsDestroyed()
    {
        return destroyed || this == null;
    }

    public virtual void SetLocked(bool locked)
    {
        if (locks != null)
        {
            locks.gameObject.SetActive(locked);
        }
    }

    /// <summary>
    /// Shows the named sprites of the foreground's and background's own collections.
    /// </summary>
    public void SetImages(string foregroundSpriteName, string backgroundSpriteName)
    {
        SetSpriteName(foreground, foregroundSpriteName);
        SetSpriteName(background, backgroundSpriteName);
    }

    /// <summary>
    /// Shows the named sprites of the sprite collection named collectionName.
    /// </summary>
    public void SetImages(string collectionName, string foregroundSpriteName, string backgroundSpriteName)
    {
        if (foreground != null)
        {
            tk2dUtil.SetCollectionAndSprite(foreground, collectionName, foregroundSpriteName);
        }
        if (background != null)
        {
            tk2dUtil.SetCollectionAndSprite(background, collectionName, backgroundSpriteName);
        }
    }

    private static void SetSpriteName(tk2dSprite sprite, string spriteName)
    {
        if (sprite != null && !string.IsNullOrEmpty(spriteName))
        {
            sprite.SetSprite(spriteName);
        }
    }

    /// <summary>
    /// Destroys the sprites made from downloaded textures.
    /// </summary>
    protected virtual void DestroyDynamicSprites()
    {
        if (spritesFromTextures == null)
        {
            return;
        }
        foreach (tk2dSprite sprite in spritesFromTextures)
        {
            if (sprite != null)
            {
                DynamicSpriteManager.DestroySprite(sprite);
            }
        }
        spritesFromTextures = null;
    }

    /// <summary>
    /// Loads the card's layout data (a ScriptableObject in the bundle) and hands it to loaded;
    /// a card destroyed meanwhile gets nothing.
    /// </summary>
    protected void LoadCardDataFromAssetBundle<T>(string bundleName, string assetPath, Action<T> loaded) where T : UnityEngine.Object
    {
        AssetBundleManager.GetAssetFromBundle<T>(bundleName, assetPath, delegate(T data)
        {
            if (!IsDestroyed() && loaded != null)
            {
                loaded(data);
            }
        });
    }
}
