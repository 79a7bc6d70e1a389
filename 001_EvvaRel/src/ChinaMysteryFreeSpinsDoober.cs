/*
 * Declares a component whose InitParams coroutine only waits one frame and whose Start and
 * LateUpdate do nothing.
 */
using UnityEngine;
using System.Collections;


internal class ChinaMysteryFreeSpinsDoober : MonoBehaviour 
{
    public void Start()
    {
        
    }


    public IEnumerator InitParams(Vector3 pos, Vector3 dest, Vector3 offset, GameObject meterBurstPrefab, string _gameName = null, Popsicle popsicle = null)
    {
        yield return null;
    }


    void LateUpdate()
    {
    }
}
