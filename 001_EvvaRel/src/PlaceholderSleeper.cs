using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Add this to all objects you wish to sleep until placeholder renderers are complete.
/// Method calls to this object need to be self-dependent.
/// Awake() is called prior to Start() and executes only when the object is being loaded, so there shouldn't be anything that needs custom implementation prior to this point.
/// </summary>
public class PlaceholderSleeper : MonoBehaviour 
{
    public List<MonoBehaviour> CustomComponents;
    
    /// <summary>
    /// This prevents towers being slow to load due to how much logic it has in an environment during the menu.
    /// </summary>
    void Awake()
    {
        // Error catching prevents loading towers from crashing when in two prefabs had updated placeholders
        if (CustomComponents != null)
        {
            // Components assigned in the inspector are turned off before their own Start runs,
            // keeping them dormant until Apply.
            foreach (MonoBehaviour customComponent in CustomComponents)
            {
                customComponent.enabled = false;
            }
        }
    }

    public void Init()
    {
        // Collects every other MonoBehaviour on this object, so the sleeper never disables itself.
        CustomComponents = gameObject.GetComponents<MonoBehaviour>()
            .Where(x => !x.Equals(this))
            .ToList();
        
        foreach (MonoBehaviour customComponent in CustomComponents)
        {
            customComponent.enabled = false;
        }
    }
    
    /// <summary>
    /// Artist markup calls this method when sprites replaced. Do not rename this method.
    /// </summary>
    public void Apply()
    {
        // CustomComponents must be set, either in the inspector or by Init, before this runs;
        // otherwise the loop throws on null.
        foreach (MonoBehaviour customComponent in CustomComponents)
        {
            customComponent.enabled = true;
        }
    }

}
