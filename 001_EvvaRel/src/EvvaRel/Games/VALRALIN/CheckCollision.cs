/*
 * Logs a message on the first trigger contact and then destroys only this component, leaving its
 * GameObject in place.
 */
using UnityEngine;

namespace EvvaRel.Games.VALRALIN
{
    public class CheckCollision : MonoBehaviour
    {
	    void Start ()
	    {
	    }
	
    	void Update ()
	    {
	
	    }

        void OnTriggerEnter(Collider other)
        {
            Debug.Log("AWWW SNAP");
            Destroy(this);
        }
    }
}
