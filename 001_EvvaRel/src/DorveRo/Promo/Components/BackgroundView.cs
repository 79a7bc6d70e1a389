/*
 * A view component that adds no behaviour to PromoViewComponent.
 */
using UnityEngine;

namespace DorveRo.Promo.Components
{
	/// <summary>
	/// Background.
	/// </summary>
	public class BackgroundView : PromoViewComponent{
		public BackgroundView(){
		}
	}
}
