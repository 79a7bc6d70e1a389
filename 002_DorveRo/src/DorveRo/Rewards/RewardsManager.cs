/*
 * Loads reward partners (properties), available rewards, partner purchase restrictions and the
 * player's purchased rewards from an IRewardsServer, and indexes them for display.
 * FetchRewardsData starts a chain: the property handler requests the reward list, and also the
 * partner restrictions when the player is logged in to Facebook. The reward list handler rebuilds
 * and sorts every index. It and the restriction handler both run CheckForRewardsViewDataReady,
 * which raises RewardsViewDataReady once all the needed parts are present. The wallet is fetched
 * separately and signalled through PurchasedRewardsDataReady. The player's name and e-mail are
 * cached from PlayerPrefs on Awake.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

// Validates and manages the selection and transaction of prizes

namespace DorveRo.Rewards
{
	public class RewardsManager : Singleton<RewardsManager>
	{
		#region Delegates
		public delegate void RewardsViewDataReadyHandler();
		public delegate void PurchasedRewardsDataReadyHandler();
		
		/// <summary>
		/// Each bracket has an inclusive lower bound from GetLowPriceOfRange and an exclusive upper
		/// bound from GetUpperPriceOfRange.
		/// </summary>
		public enum RewardPriceBracketEnum
		{
			Range0To10k,
			Range10kTo20k,
			Range20kTo50k,
			Range50kPlus
		};
		#endregion// Delegates
		
		
		#region Constants
		private const string PLAYER_PREFS_REWARD_INFO_FIRST_NAME = "PlayerPrefs_RewardInfo_FirstName";
		private const string PLAYER_PREFS_REWARD_INFO_LAST_NAME = "PlayerPrefs_RewardInfo_LastName";
		private const string PLAYER_PREFS_REWARD_INFO_EMAIL = "PlayerPrefs_RewardInfo_Email";

		/// <summary>
		/// These fields are in-memory copies of the stored purchase details. Awake loads them, and
		/// the store and clear methods keep them in step, so the getters never read PlayerPrefs.
		/// </summary>
		private string m_firstNamePlayerPref;
		private string m_lastNamePlayerPref;
		private string m_emailPlayerPref;
		
		/// <summary>
		/// Only a successful restriction fetch sets this to true. It is reset before each reward
		/// list request, so an earlier result cannot satisfy the readiness check.
		/// </summary>
		private bool m_restrictionsLoaded = false;
		#endregion // Constants

		
		#region Data Members
		List< IRewardPropertyData > 	m_rewardProperties = new List< IRewardPropertyData >();
		List< IAvailableReward >  	m_rewards = new List< IAvailableReward >();
		/// <summary>
		/// Keyed by PropertyId. A list is created only when its first reward is added, so no list
		/// in this dictionary is ever empty.
		/// </summary>
		Dictionary< int, List< IAvailableReward > >	m_rewardsByProperty = new Dictionary< int, List< IAvailableReward > >();
		/// <summary>
		/// Holds one entry per distinct category in the current reward list, sorted by
		/// SortRewardCategoryByDefinedOrder.
		/// </summary>
		List< RewardCategoryData > m_rewardCategories = new List<RewardCategoryData>();
		Dictionary< RewardCategoryData.RewardCategory, List< IAvailableReward > > m_rewardsByCategory = new Dictionary<RewardCategoryData.RewardCategory, List<IAvailableReward>>();
		List< IAvailableReward >	m_featuredRewards = new List< IAvailableReward >();
		Dictionary< RewardPriceBracketEnum, List< IAvailableReward > > m_priceBracketedRewardLists = new Dictionary<RewardPriceBracketEnum, List<IAvailableReward>>();
		/// <summary>
		/// Keyed by each restriction's PartnerName.
		/// </summary>
		Dictionary < string, IRewardRestriction >  m_rewardPartnerPurchaseRestrictions = new Dictionary< string, IRewardRestriction >();
		Wallet m_wallet;
		Vector2? currentLocation;
		bool FacebookLoggedIn;
		bool m_isWaitingOnRewardWalletRequest = false;
		/// <summary>
		/// Both events start with an empty delegate, so raising them with no subscribers does not
		/// throw a NullReferenceException.
		/// </summary>
		public event RewardsViewDataReadyHandler RewardsViewDataReady = delegate {};
		public event PurchasedRewardsDataReadyHandler PurchasedRewardsDataReady = delegate {};
		#endregion // Data Members

		#region Properties
		/// <summary>
		/// Must be set before FetchRewardsData or RequestRewardsWalletFromServer, because both call
		/// it without a null check.
		/// </summary>
		public IRewardsServer RewardServer { get; set; }
		#endregion //Properties

		public RewardsManager():base() {}

		#region Static Methods
		public static int GetLowPriceOfRange( RewardPriceBracketEnum range )
		{
			switch( range )
			{
				case RewardPriceBracketEnum.Range0To10k: return 0;
				case RewardPriceBracketEnum.Range10kTo20k: return 10000;
				case RewardPriceBracketEnum.Range20kTo50k: return 20000;
				case RewardPriceBracketEnum.Range50kPlus: return 50000;
				
				default:
					Trace.TraceError( "RewardsManager::LowPriceOfRange() - This part of range not defined!" );
					return 0;
			}
		}

		public static int GetUpperPriceOfRange( RewardPriceBracketEnum range )
		{
			switch( range )
			{
				case RewardPriceBracketEnum.Range0To10k: return 10000;
				case RewardPriceBracketEnum.Range10kTo20k: return 20000;
				case RewardPriceBracketEnum.Range20kTo50k: return 50000;
				// The top bracket is open-ended; int.MaxValue serves as its exclusive bound.
				case RewardPriceBracketEnum.Range50kPlus: return int.MaxValue;
				
				default:
					Trace.TraceError( "RewardsManager::UpperPriceOfRange() - This part of range not defined!" );
					return 0;
			}
		}

		/// <summary>
		/// Tests the brackets from lowest to highest. For example, 9999 gives Range0To10k, 10000
		/// gives Range10kTo20k because lower bounds are inclusive, and 50000 gives Range50kPlus.
		/// </summary>
		public static RewardPriceBracketEnum GetPriceBracketForValue( int cost )
		{
			if( cost >= GetLowPriceOfRange( RewardPriceBracketEnum.Range0To10k ) &&
				cost < GetUpperPriceOfRange( RewardPriceBracketEnum.Range0To10k ) )
			{
				return RewardPriceBracketEnum.Range0To10k;
			}

			if( cost >= GetLowPriceOfRange( RewardPriceBracketEnum.Range10kTo20k ) &&
				cost < GetUpperPriceOfRange( RewardPriceBracketEnum.Range10kTo20k ) )
			{
				return RewardPriceBracketEnum.Range10kTo20k;
			}

			if( cost >= GetLowPriceOfRange( RewardPriceBracketEnum.Range20kTo50k ) &&
				cost < GetUpperPriceOfRange( RewardPriceBracketEnum.Range20kTo50k ) )
			{
				return RewardPriceBracketEnum.Range20kTo50k;
			}

			if( cost >= GetLowPriceOfRange( RewardPriceBracketEnum.Range50kPlus ) &&
				cost < GetUpperPriceOfRange( RewardPriceBracketEnum.Range50kPlus ) )
			{
				return RewardPriceBracketEnum.Range50kPlus;
			}

			// Reached for a negative cost, or for int.MaxValue itself, since both fail every test.
			// Such a cost is logged and placed in the top bracket.
			Trace.TraceError( "RewardsManager::GetPriceBracketForValue() - cost " + cost + " is in some invalid range!" );
			return RewardPriceBracketEnum.Range50kPlus;
			
			}

		/// <summary>
		/// Returns sprite names, which differ from the display text of GetPriceBracketString (for
		/// example "50k" against "50K+").
		/// </summary>
		public static string GetPriceRangeBracketSpriteName( RewardPriceBracketEnum priceBracket )
		{
				switch( priceBracket )
				{
				case RewardPriceBracketEnum.Range0To10k: return "0-10k";
				case RewardPriceBracketEnum.Range10kTo20k: return "10-20k";
				case RewardPriceBracketEnum.Range20kTo50k: return "20-50k";
				case RewardPriceBracketEnum.Range50kPlus: return "50k";

				default:
						Trace.TraceWarning( "RewardsManager::GetPriceBracketString() - No sprite exists for this price bracket!", new object[] { true });
						return "50k";
				}
			}
		
		public static string GetPriceBracketString( RewardPriceBracketEnum priceBracket )
		{
			switch( priceBracket )
			{
			case RewardPriceBracketEnum.Range0To10k: return "0-10K";
			case RewardPriceBracketEnum.Range10kTo20k: return "10K-20K";
			case RewardPriceBracketEnum.Range20kTo50k: return "20K-50K";
			case RewardPriceBracketEnum.Range50kPlus: return "50K+";
			
			default:
				Trace.TraceError( "RewardsManager::GetPriceBracketString() - No string defined for this price bracket!" );
				return string.Empty;
			}
		}
		#endregion

		#region Public Accessors
		public string FirstNamePlayerPref
		{
			get {return this.m_firstNamePlayerPref;}
		}
		
		public string LastNamePlayerPref
		{
			get {return this.m_lastNamePlayerPref;}
		}
		
		public string EmailPlayerPref
		{
			get {return this.m_emailPlayerPref;}
		}
		
		/// <summary>
		/// Creates an empty wallet on first access, so callers get a non-null Wallet before any
		/// purchased-rewards fetch completes.
		/// </summary>
		public Wallet Wallet
		{
			get 
			{ 
				if( m_wallet == null )
				{
					m_wallet = WalletFactory.create( new List< IPurchasedReward >() );
				}
				return m_wallet; 
			}
		}
		#endregion // Public Accessors
		
		#region MonoBehaviors
		void Awake()
		{
			// Fills the cached purchase details; a missing key reads as an empty string.
			GetUserRewardPurchaseInfoFromPlayerPrefs();
		}
		#endregion // MonoBehaviors
		
		#region Internal Helpers

		protected void RequestRewardsPropertyDataFromServer()
		{
			// The list is cleared before the request because the success callback appends to it;
			// it then holds only the newest response.
			m_rewardProperties.Clear();
			
			RewardServer.Rewards_GetPropertyData( currentLocation,
			(IList< IRewardPropertyData > rewards) =>
				{
					foreach( IRewardPropertyData rewardProperty in rewards )
					{
						// A property missing either image link is dropped with a warning, so it
						// never appears in GetPropertyList or GetProperty.
						if( rewardProperty.PropertyImageUrl == null || rewardProperty.LogoImageUrl == null ||
							rewardProperty.PropertyImageUrl == string.Empty || rewardProperty.LogoImageUrl == string.Empty )
						{
							Trace.TraceWarning( ("RewardProperty Data received from the server has bad links for property:"+rewardProperty.Id) );
						}
						else
						{
							m_rewardProperties.Add( rewardProperty );
						}
					}
					
					// The reward list is requested only after the property list is filled, since
					// readiness also needs properties. This request also resets
					// m_restrictionsLoaded before the restriction request is issued, so the reset
					// cannot wipe a restriction result.
					RequestRewardsViewDataFromServer( currentLocation );
					if( FacebookLoggedIn )
					{
						RequestRewardPartnerRestrictions();
					}
				},
			() =>
				{
					// After a failure nothing more is requested, so RewardsViewDataReady is not
					// raised for this fetch.
					Trace.TraceError( "Reward Property fetch from server failed.");
				});
		}


		protected void RequestRewardsViewDataFromServer( Vector2? currentLocation )
		{
			// All indexes are cleared together, so they always describe the same reward list.
			m_rewards.Clear();
			m_featuredRewards.Clear();
			m_rewardsByProperty.Clear();
			m_rewardsByCategory.Clear();
			m_rewardCategories.Clear();
			m_priceBracketedRewardLists.Clear();

			m_restrictionsLoaded = false;

			RewardServer.Rewards_GetAvailable( currentLocation,
				OnRewardsListFetchSuccess,
				OnRewardsListFetchFailure );
		}

		/// <summary>
		/// Makes one pass that adds each reward to the full list, to the featured list when
		/// flagged, and to the property, category and price-bracket indexes. Each reward list is
		/// then sorted with SortRewardsByPrice, and the categories with
		/// SortRewardCategoryByDefinedOrder, before the readiness check runs.
		/// </summary>
		private void OnRewardsListFetchSuccess( IList< IAvailableReward > fullRewardList )
		{
			RewardCategoryData rewardsData = null;
			foreach( IAvailableReward availableReward in fullRewardList )
			{
				m_rewards.Add( availableReward );
				if( availableReward.Featured )
				{
					m_featuredRewards.Add( availableReward );
				}
				
				
				if( !m_rewardsByProperty.ContainsKey( availableReward.PropertyId ) )
				{
					m_rewardsByProperty.Add( availableReward.PropertyId, new List< IAvailableReward >() );
				}
				m_rewardsByProperty[availableReward.PropertyId].Add( availableReward );
				
				// TypeId goes through CategoryIntToEnum, so an unknown type number lands under
				// Other.
				rewardsData = new RewardCategoryData( availableReward.TypeId );
				
				if( !m_rewardsByCategory.ContainsKey( rewardsData.CategoryId ) )
				{
					m_rewardsByCategory.Add( rewardsData.CategoryId, new List< IAvailableReward >() );
					// Only the first reward of each category keeps its category object, giving
					// exactly one entry per category.
					m_rewardCategories.Add( rewardsData );
				}
				m_rewardsByCategory[rewardsData.CategoryId].Add( availableReward );
				
				// Value is cast to int before its bracket is chosen.
				RewardPriceBracketEnum pbe = GetPriceBracketForValue( (int)availableReward.Value );
				
				if( !m_priceBracketedRewardLists.ContainsKey( pbe ) )
				{
					m_priceBracketedRewardLists.Add( pbe, new List< IAvailableReward >() );
				}
				m_priceBracketedRewardLists[pbe].Add( availableReward );
			}
			
			m_rewards.Sort( SortRewardsByPrice );
			m_featuredRewards.Sort( SortRewardsByPrice );
			
			foreach( List< IAvailableReward > list in m_rewardsByProperty.Values )
			{
				list.Sort( SortRewardsByPrice );
			}
			
			foreach( List< IAvailableReward > list in m_rewardsByCategory.Values )
			{
				list.Sort( SortRewardsByPrice );
			}
			m_rewardCategories.Sort( SortRewardCategoryByDefinedOrder );
			foreach( List< IAvailableReward > list in m_priceBracketedRewardLists.Values )
			{
				list.Sort( SortRewardsByPrice );
			}
			CheckForRewardsViewDataReady();
		}
		
		/// <summary>
		/// Only logs the failure. The indexes stay empty, so the readiness check cannot pass.
		/// </summary>
		private void OnRewardsListFetchFailure()
		{
			Trace.TraceWarning( "Rewards List failed to retrieve from server." );
		}

		protected void RequestRewardPartnerRestrictions()
		{
			m_rewardPartnerPurchaseRestrictions.Clear();
			
			RewardServer.Rewards_GetRewardPartnerRestrictions( OnPartnerRewardRestrictionsFetchSuccess,
				OnPartnerRewardRestrictionsFetchFailure );
		}
		
		private void OnPartnerRewardRestrictionsFetchSuccess( IList<IRewardRestriction> partnerRewardRestrictions )
		{
			m_restrictionsLoaded = true;
			foreach( IRewardRestriction purchaseRestriction in partnerRewardRestrictions )
			{
				// Dictionary.Add throws on a repeated PartnerName; the exception would end the
				// loop, and the readiness check below would not run.
				m_rewardPartnerPurchaseRestrictions.Add( purchaseRestriction.PartnerName, purchaseRestriction );
			}
			CheckForRewardsViewDataReady();
		}
		
		private void OnPartnerRewardRestrictionsFetchFailure()
		{
			// Restrictions count as missing, so for a logged-in player the readiness check fails
			// until a later fetch succeeds.
			m_restrictionsLoaded = false;
			Trace.TraceError( "Rewards List failed to retrieve from server." );
		}

		private void CheckForRewardsViewDataReady()
		{
			// Equivalent to !FacebookLoggedIn || m_restrictionsLoaded: restrictions are required
			// only when the player is logged in to Facebook.
			bool restrictionsCheck = ( !FacebookLoggedIn || (FacebookLoggedIn && m_restrictionsLoaded));
			bool rewardPropertyCheck = m_rewardProperties.Count > 0;
			// If the server returns an empty reward list, the event is never raised.
			bool rewardsCheck = m_rewards.Count > 0 && m_rewardsByProperty.Count > 0;
			
			// Both the reward list handler and the restriction handler call this. Whichever of
			// them runs second finds every part present and raises the event.
			if( restrictionsCheck && rewardPropertyCheck && rewardsCheck  )
			{
				RewardsViewDataReady();
			}
	}
		
		
		/// <summary>
		/// Orders nulls first, then JalteRia rewards, then featured, then ascending Value, then
		/// Name.
		/// </summary>
		private static int SortRewardsByPrice( IAvailableReward lhs, IAvailableReward rhs )
		{
			if( lhs == null )
			{
				if( rhs == null )
				{
					return 0;
				}
				return -1;
			}
			else
			{
				if( rhs == null )
				{ 
					return 1;
				}
			}
			
			if( lhs.IsJalteRiaReward() && !rhs.IsJalteRiaReward() )
			{
				return -1;
			}
			else
			{
				if( !lhs.IsJalteRiaReward() && rhs.IsJalteRiaReward() )
				{ 
					return 1;
				}
			}
			
			if( lhs.Featured && !rhs.Featured )
			{ 
				return -1;
			}
			else
			{
				if( !lhs.Featured && rhs.Featured )
				{ 
					return 1;
				}
			}
			// Example: two rewards that are neither JalteRia nor featured, with Values 500 and
			// 200. 500.CompareTo(200) is positive, so the 200 reward sorts first; equal Values
			// fall through to Name.
			int price = lhs.Value.CompareTo( rhs.Value );
			if( price == 0 )
			{
				return lhs.Name.CompareTo( rhs.Name );
			}
			return price;
		}
		
		/// <summary>
		/// Orders first by the rank table inside CompareTo, then breaks ties by CategoryName; nulls
		/// sort first.
		/// </summary>
		private static int SortRewardCategoryByDefinedOrder( RewardCategoryData lhs, RewardCategoryData rhs )
		{
			if( lhs == null )
			{
				if( rhs == null )
				{
					return 0;
				}
				return -1;
			}
			else
			{
				if( rhs == null )
				{ 
					return 1;
				}
			}
			
			int catCompare = lhs.CompareTo( rhs );
			if( catCompare != 0 )
			{
				return catCompare;
			}
			
			return lhs.CategoryName.CompareTo( rhs.CategoryName );
		}

		/// <summary>
		/// Sorts alphabetically by CategoryName, except that "Other" always sorts after every other
		/// name; nulls sort first.
		/// </summary>
		private static int SortRewardCategoryDataByName( RewardCategoryData lhs, RewardCategoryData rhs )
		{
			if( lhs == null )
			{
				if( rhs == null )
				{
					return 0;
				}
				return -1;
			}
			else
			{
				if( rhs == null )
				{ 
					return 1;
				}
			}
			
			if( lhs.CategoryName == "Other" && rhs.CategoryName != "Other" )
			{
				return 1;
			}
			if( rhs.CategoryName == "Other" && lhs.CategoryName != "Other" )
			{
				return -1;
			}
			return lhs.CategoryName.CompareTo( rhs.CategoryName );
		}
		
		#endregion // Internal Helpers
		
		#region Public Provider Methods
		
		// Call this in app start to start up this class up
		public void FetchRewardsData(Vector2? loc, bool facebookLoggedIn)
		{
			// Kept so that both the property request and the reward request pass it to the server.
			currentLocation = loc;
			// Decides whether partner restrictions are requested and whether readiness waits for
			// them.
			FacebookLoggedIn = facebookLoggedIn;
			RequestRewardsPropertyDataFromServer();
		}

		// Get the list of rewards sorted by price in increasing order
		public List< IAvailableReward > GetRewardsListSortedByPrice()
		{
			// Returns the live internal list, in SortRewardsByPrice order (JalteRia rewards, then
			// featured ones, then Value). The list is cleared and refilled on each fetch, and any
			// change a caller makes alters the manager's own list.
			return m_rewards;
		}

		public List< IAvailableReward > GetFeaturedRewardList()
		{
			return m_featuredRewards;
		}
		
		// for a given property return a list of available rewards
		public List< IAvailableReward > GetRewardsForProperty( int propertyId )
		{
			if( m_rewardsByProperty.ContainsKey( propertyId ) )
			{
				return m_rewardsByProperty[ propertyId ];
			}
			// Returns null, not an empty list, when no reward has this PropertyId.
			return null;
		}
		
		public List< IRewardPropertyData > GetPropertyList( bool partnersWithAvailableRewardsOnly = true)
		{
			if( !partnersWithAvailableRewardsOnly )
			{
				// Returns the live internal list, including properties that have no rewards.
				return m_rewardProperties;
			}
			
			// Builds a new list on each call. It keeps only properties with at least one indexed
			// reward, in the server's order.
			List< IRewardPropertyData > partnersList = new List< IRewardPropertyData >();
			foreach( IRewardPropertyData property in m_rewardProperties )
			{
				if( m_rewardsByProperty.ContainsKey( property.Id ) &&
					m_rewardsByProperty[property.Id].Count > 0 )
				{
					partnersList.Add( property );
				}
			}
			return partnersList;
		}

		public IRewardPropertyData GetProperty(int propertyId)
		{
			// List.Find returns null when no property has this Id.
			return m_rewardProperties.Find( (IRewardPropertyData x) => x.Id == propertyId);
		}

		public List< IAvailableReward > GetRewardsForCategory( RewardCategoryData.RewardCategory categoryId )
		{
			if( m_rewardsByCategory.ContainsKey( categoryId ) )
			{
				return m_rewardsByCategory[ categoryId ];
			}
			// Returns null, not an empty list, when no reward fell into this category.
			return null;
		}

		public List< RewardCategoryData > GetCategoryList()
		{
			// Returns the live internal list, which is rebuilt on each reward fetch.
			return m_rewardCategories;
		}

		public List< IAvailableReward > GetRewardsForPriceBracket( RewardPriceBracketEnum priceBracket )
		{
			if( m_priceBracketedRewardLists.ContainsKey( priceBracket ) )
			{
				return m_priceBracketedRewardLists[ priceBracket ];
			}
			// Returns null when no reward fell into this bracket.
			return null;
		}
		
			
		public string GetPropertyNameById( int propertyId )
		{
			if( m_rewardsByProperty.ContainsKey( propertyId ) )
			{
				// Reads the name from the first reward in that property's sorted list. Lists in
				// this index are never empty, so index 0 exists.
				return m_rewardsByProperty[propertyId][0].PropertyName;
			}
			else
			{
				return "<undefined>";
			}
		}
		
		public IRewardRestriction GetPurchaseRestrictionsForPartner( string partnerName )
		{
			if( m_rewardPartnerPurchaseRestrictions.ContainsKey( partnerName ) )
			{
				return m_rewardPartnerPurchaseRestrictions[partnerName];
			}
			// Returns null when the partner has no entry, including when restrictions were never
			// loaded.
			return null;
		}
		
		public bool IsWaitingOnRewardsWalletRequest
		{
			get{ return m_isWaitingOnRewardWalletRequest; }
		}
		
		public void RequestRewardsWalletFromServer()
		{
			// Stays true until either callback runs, so callers can poll
			// IsWaitingOnRewardsWalletRequest.
			m_isWaitingOnRewardWalletRequest = true;
			RewardServer.Rewards_GetPurchasedRewards( OnPurchasedFetchSuccess,
				OnPurchasedFetchFailure );
		}
		
		private void OnPurchasedFetchSuccess( IList< IPurchasedReward > fullRewardList )
		{
			// Replaces the whole wallet rather than merging into the previous one.
			m_wallet = WalletFactory.create( fullRewardList );
			m_isWaitingOnRewardWalletRequest = false;
			PurchasedRewardsDataReady();
	}
		
		private void OnPurchasedFetchFailure()
		{
			// On failure the wallet becomes empty and PurchasedRewardsDataReady is not raised;
			// listeners see the end of the request only through the waiting flag.
			m_wallet = WalletFactory.create( new List< IPurchasedReward >() );
			m_isWaitingOnRewardWalletRequest = false;
		}
		
		#endregion //Public Provider Methods
		
		#region Setters
		public void StoreUserRewardPurchaseInfoInPlayerPrefs( String firstName, String lastName, String email )
		{
			PlayerPrefs.SetString( PLAYER_PREFS_REWARD_INFO_FIRST_NAME, firstName );
			PlayerPrefs.SetString( PLAYER_PREFS_REWARD_INFO_LAST_NAME, lastName );
			PlayerPrefs.SetString( PLAYER_PREFS_REWARD_INFO_EMAIL, email );
			// Save writes the values to storage at once, and the fields below mirror them for the
			// getters.
			PlayerPrefs.Save();
			
			m_firstNamePlayerPref = firstName;
			m_lastNamePlayerPref = lastName;
			m_emailPlayerPref = email;
		}
		
		public void ClearUserRewardPurchaseInfoFromPlayerPrefs()
		{
			PlayerPrefs.DeleteKey( PLAYER_PREFS_REWARD_INFO_FIRST_NAME );
			PlayerPrefs.DeleteKey( PLAYER_PREFS_REWARD_INFO_LAST_NAME );
			PlayerPrefs.DeleteKey( PLAYER_PREFS_REWARD_INFO_EMAIL );
			PlayerPrefs.Save();
			
			// The fields become null after clearing; IsUserRewardPurchaseInfoStored treats null
			// and empty alike.
			m_firstNamePlayerPref = null;
			m_lastNamePlayerPref = null;
			m_emailPlayerPref = null;
		}
		
		private void GetUserRewardPurchaseInfoFromPlayerPrefs()
   		{
        	m_firstNamePlayerPref = PlayerPrefs.GetString( PLAYER_PREFS_REWARD_INFO_FIRST_NAME, string.Empty );
        	m_lastNamePlayerPref = PlayerPrefs.GetString( PLAYER_PREFS_REWARD_INFO_LAST_NAME, string.Empty );
        	m_emailPlayerPref = PlayerPrefs.GetString( PLAYER_PREFS_REWARD_INFO_EMAIL, string.Empty );
   		}
		
		public bool IsUserRewardPurchaseInfoStored()
		{
			// Returns true only when all three values are non-null and non-empty.
			return (m_firstNamePlayerPref != null && string.Empty != m_firstNamePlayerPref) &&
				(m_lastNamePlayerPref != null && string.Empty != m_lastNamePlayerPref) &&
				(m_emailPlayerPref != null && string.Empty != m_emailPlayerPref);
		}
		
		#endregion
	}

}
