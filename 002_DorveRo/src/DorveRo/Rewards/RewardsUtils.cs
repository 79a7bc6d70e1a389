/*
 * Builds a location label from the outlet, property and location names, joined with ", ". Null or
 * empty parts are skipped, and the outlet name is left out for Rooms rewards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorveRo.Rewards
{
	public static class RewardsUtils
	{
		public static string GetDisplayLocation( string outletName, string propertyName, string locationName, RewardCategoryData.RewardCategory category )
		{
			IList<string> completeOutletName = new List<string>(); 
			// Example: outlet "Grill", property "Hotel" and an empty location give "Hotel" for
			// Rooms, but "Grill, Hotel" for Restaurants.
			if( !string.IsNullOrEmpty(outletName) && category != RewardCategoryData.RewardCategory.Rooms)
			{
				completeOutletName.Add( outletName );
			}
			if( !string.IsNullOrEmpty(propertyName) )
			{
				completeOutletName.Add( propertyName );
			}
			if( !string.IsNullOrEmpty(locationName) )
			{
				completeOutletName.Add( locationName );
			}
			return string.Join(", ", completeOutletName.ToArray() );
		}
	}
}
