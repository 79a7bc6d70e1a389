using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds display objects under this transform; the base rotation methods only wait one frame, and
/// subclasses supply the movement.
/// </summary>
public class Carousel : MonoBehaviour {

	/// List of all the game objects to rotate in the carousel
	public List<GameObject> CarouselObjects { get; protected set; }

	[Header("Object Scaling")]

	/// The scale of the centre/selected object in the Carousel
	public float SelectedScaleFactor = 1.0f;

	/// The scale of the objects to the left and right of the carousel
	public float UnSelectedScaleFactor = 0.75f;

	/// Override the positional placement of the objects in the carousel.
	/// Good for fiddling with placement to produce different shaped carsouels.
	public Vector3 ItemSpacing = Vector3.zero;

	/// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Initializes the carousel.
	/// The objects are parented to this object.
	/// </summary>
	/// <param name="items">Items.</param>
	public virtual void InitializeCarousel(List<GameObject> items)
	{
		// Keeps the caller's list itself, so later changes to that list show up here.
		CarouselObjects = items;

		foreach (GameObject carouselObject in CarouselObjects)
		{
			// Reparents every item under the carousel, so moving or destroying the carousel moves
			// or destroys them too.
			carouselObject.transform.parent = transform;
		}
	}

	/// <summary>
	/// Rotates the carousel left by one.
	/// </summary>
	public virtual IEnumerator RotateLeftByOne()
	{
		yield return null;
	}

	/// <summary>
	/// Rotates the carousel right by one.
	/// </summary>
	public virtual IEnumerator RotateRightByOne()
	{
		yield return null;
	}

}
