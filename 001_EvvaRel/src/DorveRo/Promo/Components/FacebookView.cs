using UnityEngine;


namespace DorveRo.Promo.Components
{
	/// <summary>
	/// Facebook view.
	/// </summary>
	public class FacebookView : PromoViewComponent{
		public FacebookView(){
		}
	}	
}
