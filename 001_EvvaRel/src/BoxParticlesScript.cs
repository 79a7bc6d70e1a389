using UnityEngine;

/// <summary>
/// Runs the base controllerUpdate once at Start and adds no behaviour of its own.
/// </summary>
public class BoxParticlesScript : EffectsControllerScriptBase
{

    // Use this for initialization
    void Start()
    {

        controllerUpdate();
    }
}
