using System;
using DorveRo.Network.Models;
using UnityEngine;

/// <summary>
/// Asset data for one promo image: texture, offset, scale, layering flag and a call to action
/// defaulting to Store.
/// </summary>
public class promoImage : ScriptableObject
{
	   
	public Texture2D Image;

	
	public Vector3 Offset;
	public bool ImageOverFrame;
	public Vector3 Scale = new Vector3(1.0f, 1.0f, 1.0f);

	public EventCallToAction CallToAction = EventCallToAction.Store;
	public string CallToActionString = String.Empty;
}
