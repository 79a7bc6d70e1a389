/*
 * Destroys its GameObject as soon as it is disabled or its hierarchy is deactivated.
 */
using UnityEngine;

public class DestroyOnDisable : MonoBehaviour 
{
	void OnDisable()
	{
		Destroy(gameObject);
	}
}
