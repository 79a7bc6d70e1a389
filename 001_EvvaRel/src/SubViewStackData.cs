/*
 * Immutable description of one entry on a tiered controller's sub-view stack. It records the kind
 * of view, the asset bundle and prefab path that load it, and whether it needs init data. It also
 * holds the back and forward view transitions, each with an override flag. The subclasses fix most
 * of these values per view kind. Entries are compared by bundle and prefab only, which is how the
 * stack detects a view that is already on top.
 */
using UnityEngine;
using System;

public abstract class SubViewStackData
{
    /// <summary>
    /// Kind of sub-view; the three shown subclasses each pass exactly one of these.
    /// </summary>
    public enum Type
    {
        MENU,
        STRIP,
        GAME,
    }

    private Type type;

    private string bundleName;

    private string prefabPath;

    private bool isInitDataRequired;

    private ViewTransition.Type backViewTransitionType;

    private bool shouldOverrideBackViewTransition;

    private ViewTransition.Type forwardViewTransitionType;

    private bool shouldOverrideForwardViewTransition;

    /// <summary>
    /// Every parameter after prefabPath is optional; if left out, it means no init data, NONE
    /// transitions and no overrides.
    /// </summary>
    public SubViewStackData(
        Type            type,
        string          bundleName,
        string          prefabPath,
        bool            isInitDataRequired = false,
        ViewTransition.Type            backViewTransitionType = ViewTransition.Type.NONE,
        bool            shouldOverrideBackViewTransition = false,
        ViewTransition.Type            forwardViewTransitionType = ViewTransition.Type.NONE,
        bool            shouldOverrideForwardViewTransition = false)
    {
        
        this.type                               = type;
        this.bundleName                         = bundleName;
        this.prefabPath                         = prefabPath;
        this.isInitDataRequired                 = isInitDataRequired;
        this.backViewTransitionType             = backViewTransitionType;
        this.shouldOverrideBackViewTransition   = shouldOverrideBackViewTransition;
        this.forwardViewTransitionType          = forwardViewTransitionType;
        this.shouldOverrideForwardViewTransition    = shouldOverrideForwardViewTransition;
    }

    /// <summary>
    /// Type and transition settings are ignored, so a MENU entry and a GAME entry with the same
    /// bundle and path match; string equality treats two nulls as equal.
    /// </summary>
    public bool Matches(string bundleName, string prefabPath)
    {
        return (this.bundleName == bundleName) && (this.prefabPath == prefabPath);
    }

    public Type GetDataType()
    {
        return type;
    }

    public string GetBundleName()
    {
        return bundleName;
    }
    
    public string GetPrefabPath()
    {
        return prefabPath;
    }

    public bool IsInitDataRequired()
    {
        return isInitDataRequired;
    }

    public ViewTransition.Type GetBackViewTransitionType()
    {
        return backViewTransitionType;
    }

    public bool ShouldOverrideBackViewTransition()
    {
        return shouldOverrideBackViewTransition;
    }

    public ViewTransition.Type GetForwardViewTransitionType()
    {
        return forwardViewTransitionType;
    }

    public bool ShouldOverrideForwardViewTransition()
    {
        return shouldOverrideForwardViewTransition;
    }

    /// <summary>
    /// Multi-line dump of every field, each in brackets on its own line.
    /// </summary>
    public override string ToString()
    {
        return "SubViewStackData: \n" +
               "   type["                           + GetDataType() +                       "]\n" +
               "   bundleName["                     + GetBundleName() +                     "]\n" +
               "   prefabPath["                     + GetPrefabPath() +                     "]\n" +
               "   initDataRequired["               + IsInitDataRequired() +                "]\n" +
               "   backViewTransitionType["         + GetBackViewTransitionType() +         "]\n" +
               "   shouldOverrideBackViewTransition[" + ShouldOverrideBackViewTransition() + "]\n" +
               "   forwardViewTransitionType["      + GetForwardViewTransitionType() +      "]\n" +
               "   shouldOverrideForwardViewTransition[" + ShouldOverrideForwardViewTransition() + "]";
    }
};
