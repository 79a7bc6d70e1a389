/*
 * Maps raw reward type numbers to a fixed set of categories, and gives each category a display
 * name and a place in a fixed sort order. The constructor converts the number once through
 * CategoryIntToEnum. CompareTo then orders instances by the static rank table that the static
 * constructor builds.
 */
using System;
using System.Collections.Generic;
using Object = System.Object;

namespace DorveRo.Rewards
{
	public class RewardCategoryData : IComparable<RewardCategoryData>
	{
		#region Nested Types

		public enum RewardCategory
		{
			Rooms = 1,
			Restaurants,
			NightLife,
			Shows,
			Attractions,
			Other,
			Travel,
			Retail,
			SpecialEvents,
			Nothing 
		}
		#endregion

		/// <summary>
		/// Holds the rank that CompareTo uses; a lower rank sorts first. Nothing has no entry here.
		/// </summary>
		private static Dictionary<RewardCategory, int> s_categorySortOrder;

		private RewardCategory m_categoryId = RewardCategory.Nothing;

		
		public RewardCategoryData( int categoryInt )
		{
			// Unknown numbers become Other, so a constructed instance never holds Nothing and
			// always has a rank in the table.
			this.m_categoryId = CategoryIntToEnum( categoryInt );
		}
		
		static RewardCategoryData()
		{
			Dictionary<RewardCategory, int> ordering = new Dictionary<RewardCategory, int>();
			ordering.Add( RewardCategory.SpecialEvents, 0 );
			ordering.Add( RewardCategory.Shows, 1 );
			ordering.Add( RewardCategory.Restaurants, 2 );
			ordering.Add( RewardCategory.Rooms, 3 );
			ordering.Add( RewardCategory.NightLife, 4 );
			ordering.Add( RewardCategory.Attractions, 5 );
			ordering.Add( RewardCategory.Other, 6 );
			ordering.Add( RewardCategory.Travel, 7 );
			ordering.Add( RewardCategory.Retail, 8 );
			s_categorySortOrder = ordering;
		}

		public RewardCategory CategoryId
		{
			get
			{
				return this.m_categoryId;
			}
		}
		
		/// <summary>
		/// Any instance sorts after null. Two instances sort by rank: Shows (1) against Rooms (3)
		/// gives 1.CompareTo(3), which is negative, so Shows comes first.
		/// </summary>
		public int CompareTo( RewardCategoryData otherCategoryData )
		{
			if( otherCategoryData == null )
			{
				return 1;
			}
			else
			{
				if( !s_categorySortOrder.ContainsKey( m_categoryId ) && s_categorySortOrder.ContainsKey( otherCategoryData.m_categoryId ) )
				{
					return 0;
				}
				if( s_categorySortOrder.ContainsKey( m_categoryId ) && !s_categorySortOrder.ContainsKey( otherCategoryData.m_categoryId ) )
				{
					return 1;
				}
				if( !s_categorySortOrder.ContainsKey( m_categoryId ) && s_categorySortOrder.ContainsKey( otherCategoryData.m_categoryId ) )
				{
					return -1;
				}
				
				return s_categorySortOrder[m_categoryId].CompareTo( s_categorySortOrder[otherCategoryData.m_categoryId] );
			}
		}

		/// <summary>
		/// The raw numbers are not the enum's own values. 9, 10 and 11 map to Travel, Retail and
		/// SpecialEvents, while 7, 8, 0 and any other number fall back to Other.
		/// </summary>
		public static RewardCategory CategoryIntToEnum( int categoryInt )
		{
			switch( categoryInt )
			{
			case 1: return RewardCategory.Rooms;
			case 2: return RewardCategory.Restaurants;
			case 3: return RewardCategory.NightLife;
			case 4: return RewardCategory.Shows;
			case 5: return RewardCategory.Attractions;
			case 6: return RewardCategory.Other;
			case 9: return RewardCategory.Travel;
			case 10: return RewardCategory.Retail;
			case 11: return RewardCategory.SpecialEvents;
			default:
				return RewardCategory.Other;
			}
		}

		public string CategoryName
		{
			get
			{
				switch( m_categoryId )
				{
				case RewardCategory.Rooms: return "Rooms";
				case RewardCategory.Restaurants: return "Restaurants";
				case RewardCategory.NightLife: return "NightLife";
				case RewardCategory.Shows: return "Shows";
				case RewardCategory.Attractions: return "Attractions";
				case RewardCategory.Other: return "Other";
				case RewardCategory.Travel: return "Travel";
				case RewardCategory.Retail: return "Retail";
				// This is the only name whose spelling differs from its enum member, because it
				// contains a space.
				case RewardCategory.SpecialEvents: return "Special Events";
				case RewardCategory.Nothing: return "Nothing";
				default: 
					return "Nothing";
				}
			}
		}
	}

}
