/*
 * A promo display object whose lifecycle steps each return a string; it also exposes its
 * GameObject.
 */
using UnityEngine;

namespace DorveRo.Promo.ObjectAdapters
{
	public interface IPromoObject
	{
		bool TestableObject();
		string Build();
		string Refresh();
		string Show();
		string Hide();
		string Release();
		GameObject gameObject { get; }
	}
}
