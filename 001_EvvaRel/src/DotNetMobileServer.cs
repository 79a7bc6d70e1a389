/*
 * Connects the game and meta screens to the server. Most public methods start a Unity coroutine
 * with the shared network manager's PerformRequest and pass it three parts: a factory that builds
 * the request from an endpoint controller; a success handler that casts the returned transaction
 * to the expected response type and passes the result to the caller; and a failure handler whose
 * bool goes back to PerformRequest. InitializeDynamicEndpointControllers builds every controller.
 * Service controllers come from an endpoint index and slot game controllers from the network
 * manager. The game controllers are also indexed by a case-insensitive game name for spins and
 * metadata, while game-specific bonus calls reach a field directly or pick one with a
 * case-sensitive switch. No method returns a result; outcomes arrive only through callbacks.
 */
using EvvaRel.Games.Atw;
using EvvaRel.Games.Beanstalk;
using EvvaRel.Games.EvmelorTwo;
using EvvaRel.Games.CaddyShaq;
using EvvaRel.Games.Garvetra.ChinaMystery;
using EvvaRel.Games.CrystalPlanet;
using EvvaRel.Games.Excalibur;
using EvvaRel.Games.Frontier;
using EvvaRel.Games.Generic;
using EvvaRel.Games.Glee;
using EvvaRel.Games.Garvetra.LionFestival;
using EvvaRel.Games.LuckyBirds2;
using EvvaRel.Games.Luxor;
using EvvaRel.Games.ValraVex;
using EvvaRel.Games.Garvetra.MaskedBallNights;
using EvvaRel.Games.VALRALIN;
using EvvaRel.Games.Mirage;
using EvvaRel.Games.MirageWildlife;
using EvvaRel.Games.MonsterManiacs;
using EvvaRel.Games.Melribex;
using EvvaRel.Games.Panda;
using EvvaRel.Games.PiratesCove;
using EvvaRel.Games.ReelAmigos;
using EvvaRel.Games.ReelChef;
using EvvaRel.Games.SheerluckHound;
using DorveRo.CacheDataManager;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Controllers;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Challenges;
using DorveRo.Network.Models.Error;
using DorveRo.Network.Models.Purchases;
using DorveRo.Network.Models.Responses;
using DorveRo.Rewards;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Implements the ad-bonus and rewards server interfaces on top of the Manager base. StartCoroutine
/// is available from that base, so each request here runs as a coroutine. One shared instance is
/// reached through GetInstance.
/// </summary>
public class DotNetMobileServer : Manager, IAdBonusServer, DorveRo.Rewards.IRewardsServer
{
	static DotNetMobileServer instance;

	/// <summary>
	/// All of these controller fields stay null until InitializeDynamicEndpointControllers assigns
	/// them. The request factories below read them, so that method has to run before any server
	/// call in this class. VIP is also exposed through VIPApiController and reads as null until
	/// then.
	/// </summary>
	private GamesNetworkControllers Games;
	private FriendsNetworkController Friends;
	private VideoBonusController VideoBonus;
	private CouponController Coupon;
	private DailyBonusController DailyBonus;
	private HourlyBonusController HourlyBonus;
	private ChallengesController Challenges;
	private PurchaseController Purchase;
	private RewardsController Rewards;
	private ProgressiveController Progressives;
	private VIPNetworkController VIP;

	/// <summary>
	/// Holds one controller per slot game, each bound to its own endpoint, plus a name index for
	/// calls that only receive a game name. The game-specific bonus methods read the fields
	/// directly; Find and NumPayLines serve the name-driven spin and metadata calls.
	/// </summary>
	private class GamesNetworkControllers
	{

		/// <summary>
		/// The getter is private, so only this class reads the index; the outer class sets it right
		/// after creating the controllers. Keys are the game names callers pass, not endpoint
		/// names. For example, key 'Melribex' leads to NewYorkController, whose endpoint is
		/// 'NewYork'.
		/// </summary>
		public IDictionary<string, EvvaRel.Framework.IGameController> ByGameName { private get; set; }


		public EvvaRel.Games.Atw.AtwController AroundTheWorldController;

		public EvvaRel.Games.Beanstalk.BeanstalkController BeanstalkController;

		public EvvaRel.Games.EvmelorTwo.EvmelorTwoController EvmelorTwoController;

		public EvvaRel.Games.CaddyShaq.CaddyShaqController CaddyShaqController;

		public EvvaRel.Games.Garvetra.ChinaMystery.ChinaMysteryController ChinaMysteryController;

		public EvvaRel.Games.CrystalPlanet.CrystalPlanetController CrystalPlanetController;

		public EvvaRel.Games.Excalibur.ExcaliburController ExcaliburController;

		public EvvaRel.Games.Frontier.FrontierController FrontierController;

		public EvvaRel.Games.Glee.GleeController GleeController;

		public EvvaRel.Games.Garvetra.LionFestival.LionFestivalController LionFestivalController;

		public EvvaRel.Games.LuckyBirds2.LuckyBirds2Controller LuckyBirds2Controller;

		public EvvaRel.Games.Luxor.LuxorController LuxorController;

		public EvvaRel.Games.ValraVex.ValraVexController ValraVexController;

		public EvvaRel.Games.Garvetra.MaskedBallNights.MaskedBallNightsController MaskedBallNightsController;

		public EvvaRel.Games.VALRALIN.VALRALINController VALRALINController;

		public EvvaRel.Games.Mirage.MirageController MirageController;

		public EvvaRel.Games.MirageWildlife.MirageWildlifeController MirageWildlifeController;

		public EvvaRel.Games.MonsterManiacs.MonsterManiacsController MonsterManiacsController;

		/// <summary>
		/// Typed as the Melribex controller although the field is named NewYorkController. The name
		/// index reaches it through the key 'Melribex', and the MELRIBEX_ bonus methods use the
		/// field directly.
		/// </summary>
		public EvvaRel.Games.Melribex.MelribexController NewYorkController;

		public EvvaRel.Games.Panda.PandaController PandaController;

		public EvvaRel.Games.PiratesCove.PiratesCoveController PiratesCoveController; 

		public EvvaRel.Games.ReelAmigos.ReelAmigosController ReelAmigosController;

		public EvvaRel.Games.ReelChef.ReelChefController ReelChefController;

		public EvvaRel.Games.SheerluckHound.SheerluckHoundController SheerluckHoundController;

		public EvvaRel.Games.Velnonex.VelnonexController VelnonexController;


		/// <summary>
		/// Resolves a game name to its controller through ByGameName, which ignores case, so
		/// 'reelchef' and 'ReelChef' both reach ReelChefController under key 'Reelchef'. Empty
		/// names and names with no entry both surface as ArgumentException naming the gameName
		/// parameter, so callers deal with one exception type. The KeyNotFoundException itself is
		/// not passed on.
		/// </summary>
		public EvvaRel.Framework.IGameController Find(string gameName)
		{
			// Checked before the lookup because a null key would make the dictionary indexer throw
			// ArgumentNullException instead of the ArgumentException this method uses.
			if (string.IsNullOrEmpty(gameName))
			{
				throw new ArgumentException(string.Format("Game name ({0}) may not be empty and must match SlotsConfig.GAME_*.", gameName), "gameName");
			}

			try
			{
				return ByGameName[gameName];
			}
			catch (KeyNotFoundException)
			{
				throw new ArgumentException(string.Format("Game name ({0}) must match SlotsConfig.GAME_*.", gameName), "gameName");
			}
		}

		/// <summary>
		/// Takes the payline count from the game's own controller; Slots_Spin and Slots_FreeSpin
		/// send this value to the server. An unknown name throws from Find.
		/// </summary>
		public int NumPayLines(string gameName)
		{
			return Find(gameName).NumPayLines;
		}
	}

	/// <summary>
	/// Presents the server's Balances model through the IBalances interface that VideoBonus_Collect
	/// gives its caller. It keeps the model reference and reads from it on every property access
	/// instead of copying values at construction.
	/// </summary>
	private class BalancesAdapter : DorveRo.Network.IBalances
	{
		private DorveRo.Network.Models.Balances balances;

		public BalancesAdapter(DorveRo.Network.Models.Balances balances)
		{
			this.balances = balances;
		}

		public decimal Credits
		{
			get
			{
				return balances.Credits;
			}
		}
		public decimal Experience 
		{ 
			get 
			{
				return balances.Experience;
			}
		}
		public decimal Loyalty 
		{
			get
			{
				return balances.Loyalty;
			}
		}
		/// <summary>
		/// The server's balances carry no premium currency, so there is none to report.
		/// </summary>
		public decimal Premium
		{
			get
			{
				return 0m;
			}
		}
		/// <summary>
		/// Derived, not stored: asks the model for the total of its credit deltas tagged
		/// DeltaReason.VideoBonus.
		/// </summary>
		public decimal VideoBonus 
		{ 
			get 
			{
				return balances.GetDeltaTotal(DorveRo.Network.Models.DeltaCurrencyType.Credits, DeltaReason.VideoBonus);
			}
		}
	}

	/// <summary>
	/// The static field goes to Manager.GetInstance by reference, so that helper can set it as well
	/// as read it.
	/// </summary>
	public static DotNetMobileServer GetInstance()
	{
		return Manager.GetInstance<DotNetMobileServer>(ref instance);
	}

	/// <summary>
	/// As a Unity message, Start runs once before the first frame update. It routes the app-wide
	/// NetworkDelaySeen event to the handler of the network manager singleton resolved at that
	/// moment.
	/// </summary>
	private void Start()
	{
		DorveRo.Network.INetworkManager networkManager = DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance;

		EventManager.NetworkDelaySeen += networkManager.OnNetworkDelaySeen;
	}

	/// <summary>
	/// Forwards to Strip_GetStripFriends, which uses the journey the slots journey controller
	/// reports as the current server journey. GetStripFriendsByJourney below takes the journey from
	/// the caller instead.
	/// </summary>
	public void GetStripFriends(Action<IList<DorveRo.Network.IStripFriend>> onSuccess, Action onFailure)
	{
		Strip_GetStripFriends(onSuccess, onFailure);
	}

	public void GetStripFriendsByJourney(string journey, Action<IList<DorveRo.Network.IStripFriend>> onSuccess, Action onFailure)
	{
		Strip_GetStripFriendsByJourney(journey, onSuccess, onFailure);
	}

	public VIPNetworkController VIPApiController { get { return VIP; } }

	/// <summary>
	/// Builds every endpoint controller. It must run before any request method here, because their
	/// factories dereference these fields. Service controllers get paths looked up by name in the
	/// index passed in, and game controllers get endpoints from the network manager, so both
	/// sources must be ready. Calling it again replaces every controller and the name index with
	/// new instances.
	/// </summary>
	public void InitializeDynamicEndpointControllers(DorveRo.Network.Models.Index endpointsIndex)
	{
		Friends = new FriendsNetworkController(endpointsIndex.GetPath("Friends"));
		VideoBonus = new VideoBonusController(endpointsIndex.GetPath("VideoBonus"));
		Rewards = new RewardsController(endpointsIndex.GetPath("Rewards"));
		// The string is the index key, which here is 'Progressive3' rather than the field name.
		Progressives = new ProgressiveController(endpointsIndex.GetPath("Progressive3"));
		Purchase = new PurchaseController(endpointsIndex.GetPath("Purchase"));
		Challenges = new ChallengesController(endpointsIndex.GetPath("Challenges"));
		Coupon = new CouponController(endpointsIndex.GetPath("Coupon"));
		DailyBonus = new DailyBonusController(endpointsIndex.GetPath("DailyBonus"));

		HourlyBonus = new HourlyBonusController(endpointsIndex.GetPath("HourlyBonus"));
		VIP = new VIPNetworkController(endpointsIndex.GetPath("Vip"));

		DorveRo.Network.INetworkManager networkManager = DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance;

		// Endpoint names are not always the controller names: 'GleeMusketeers' for GleeController,
		// 'Pandarama' for PandaController, 'Pirates' for PiratesCoveController and 'VALRALINGrand'
		// for VALRALINController. Changing a string here changes which endpoint that game talks
		// to.
		Games = new GamesNetworkControllers
		{
			AroundTheWorldController = new EvvaRel.Games.Atw.AtwController(networkManager.GetEndpoint("AroundTheWorld")),
			BeanstalkController = new EvvaRel.Games.Beanstalk.BeanstalkController(networkManager.GetEndpoint("Beanstalk")),
			EvmelorTwoController = new EvvaRel.Games.EvmelorTwo.EvmelorTwoController(networkManager.GetEndpoint("Evmelor2")),
			CaddyShaqController = new EvvaRel.Games.CaddyShaq.CaddyShaqController(networkManager.GetEndpoint("CaddyShaq")),
			ChinaMysteryController = new EvvaRel.Games.Garvetra.ChinaMystery.ChinaMysteryController(networkManager.GetEndpoint("ChinaMystery")),
			CrystalPlanetController = new EvvaRel.Games.CrystalPlanet.CrystalPlanetController(networkManager.GetEndpoint("CrystalPlanet")),
			ExcaliburController = new EvvaRel.Games.Excalibur.ExcaliburController(networkManager.GetEndpoint("Excalibur")),
			FrontierController = new EvvaRel.Games.Frontier.FrontierController(networkManager.GetEndpoint("Frontier")),
			GleeController = new EvvaRel.Games.Glee.GleeController(networkManager.GetEndpoint("GleeMusketeers")),
			LionFestivalController = new EvvaRel.Games.Garvetra.LionFestival.LionFestivalController(networkManager.GetEndpoint("LionFestival")),
			LuckyBirds2Controller = new EvvaRel.Games.LuckyBirds2.LuckyBirds2Controller(networkManager.GetEndpoint("LuckyBirds2")),
			LuxorController = new EvvaRel.Games.Luxor.LuxorController(networkManager.GetEndpoint("Luxor")),
			ValraVexController = new EvvaRel.Games.ValraVex.ValraVexController(networkManager.GetEndpoint("ValraVex")),
			MaskedBallNightsController = new EvvaRel.Games.Garvetra.MaskedBallNights.MaskedBallNightsController(networkManager.GetEndpoint("MaskedBallNights")),
			VALRALINController = new EvvaRel.Games.VALRALIN.VALRALINController(networkManager.GetEndpoint("VALRALINGrand")),
			MirageController = new EvvaRel.Games.Mirage.MirageController(networkManager.GetEndpoint("Mirage")),
			MirageWildlifeController = new EvvaRel.Games.MirageWildlife.MirageWildlifeController(networkManager.GetEndpoint("MirageWildlife")),
			MonsterManiacsController = new EvvaRel.Games.MonsterManiacs.MonsterManiacsController(networkManager.GetEndpoint("MonsterManiacs")),
			NewYorkController = new EvvaRel.Games.Melribex.MelribexController(networkManager.GetEndpoint("NewYork")),
			PandaController = new EvvaRel.Games.Panda.PandaController(networkManager.GetEndpoint("Pandarama")),
			PiratesCoveController = new EvvaRel.Games.PiratesCove.PiratesCoveController(networkManager.GetEndpoint("Pirates")),
			ReelAmigosController = new EvvaRel.Games.ReelAmigos.ReelAmigosController(networkManager.GetEndpoint("ReelAmigos")),
			ReelChefController = new EvvaRel.Games.ReelChef.ReelChefController(networkManager.GetEndpoint("ReelChef")),
			SheerluckHoundController = new EvvaRel.Games.SheerluckHound.SheerluckHoundController(networkManager.GetEndpoint("SheerluckHound")),
			VelnonexController = new EvvaRel.Games.Velnonex.VelnonexController(networkManager.GetEndpoint("Velnonex")),
		};
		// Built after the object initializer because each entry reads a controller field the
		// initializer has just set. The comparer is OrdinalIgnoreCase, so keys must be unique
		// regardless of case; a second key differing only in case would make this initializer
		// throw ArgumentException. Each of the 25 controllers appears under exactly one key, and
		// the keys follow the names callers use ('Atw', 'Valralin', 'Melribex'), not the endpoint
		// names.
		Games.ByGameName = new Dictionary<string, EvvaRel.Framework.IGameController>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Atw", Games.AroundTheWorldController },
			{ "Beanstalk", Games.BeanstalkController },
			{ "Evmelor2", Games.EvmelorTwoController },
			{ "CaddyShaq", Games.CaddyShaqController },
			{ "Chinamystery", Games.ChinaMysteryController },
			{ "CrystalPlanet", Games.CrystalPlanetController },
			{ "Excalibur", Games.ExcaliburController },
			{ "Frontier", Games.FrontierController },
			{ "Glee", Games.GleeController },
			{ "LionFestival", Games.LionFestivalController },
			{ "LuckyBirds2", Games.LuckyBirds2Controller },
			{ "Luxor", Games.LuxorController },
			{ "Valravex", Games.ValraVexController },
			{ "Maskedballnights", Games.MaskedBallNightsController },
			{ "Valralin", Games.VALRALINController },
			{ "Mirage", Games.MirageController },
			{ "MirageWildlife", Games.MirageWildlifeController },
			{ "MonsterManiacs", Games.MonsterManiacsController },
			{ "Melribex", Games.NewYorkController },
			{ "Panda", Games.PandaController },
			{ "Piratescove", Games.PiratesCoveController },
			{ "Reelamigos", Games.ReelAmigosController },
			{ "Reelchef", Games.ReelChefController },
			{ "Velnonex", Games.VelnonexController },
			{ "SheerluckHound", Games.SheerluckHoundController },
		};

	}

	/// <summary>
	/// Restarts the client, then reloads the current game's metadata and strip state so that an interrupted slot game action can be recovered.
	/// </summary>
	/// <param name="successCallback">Method(s) to call when operation is successful</param>
	/// <param name="failureCallback">Method(s) to call when operation fails</param>
	public void RecoverForSlotGameAction(Action successCallback, Action failureCallback)
	{
		string gameName = GameManager.GetInstance().GetGameName();
		// An empty or null name fails at once with no server call. A name without '_' splits to
		// itself, so splitGameName[0] is always the whole name or the part before the first '_'.
		// A failed request raises the fatal failure (and so the reconnect) itself; the failures
		// that come from no request restart the session here before failureCallback.
		if (gameName != null && gameName != string.Empty)
		{
			// the current GameName returns the concatenation of Parent_Child ( e.g. ReelChef_BonusGame1.. strip down the last _BonusGame1) 
			// In order to load parent games, we only need the game name before the "_"
			string[] splitGameName = (gameName.Split('_'));
			string parentGame = splitGameName[0];

			Trace.TraceInformation("Recovery in progress: currentGameName[" + gameName + "]", true);
			// Everything below runs only after start-up succeeds. If start-up fails, the code only
			// logs and calls failureCallback, without the RestartSession used by the other
			// failures in this method.
			DorveRo.Slots.Bootstrap.Instance.StartUp(delegate()
			{
				// After start-up, the cached game list gives the engine version of the parent
				// game. Version1 games count as recovered at once, with no metadata or strip
				// request.
				var gameListController = DorveRo.CacheDataManager.Singleton<CachedDataManager, CachedDataManager>.Instance.GetController<GameListController>();
				GameEngine2.GameEngineCommonConfig.GameEngineVersion tempVersion = gameListController.getVersionByGameName(parentGame);
				if(tempVersion == GameEngine2.GameEngineCommonConfig.GameEngineVersion.Version1)
				{
					successCallback();
				}
				else 
				{
					// Metadata is requested by the parent name, so that name must be a ByGameName
					// key (compared ignoring case); otherwise Find throws ArgumentException inside
					// the request factory.
					Game_GetMetaData(parentGame, delegate(IGameModelsMetaData metaData)
					{ 
						// The server's GameToLaunch is cut at its first '_' like the local name.
						// Example: local 'ReelChef_BonusGame1' gives 'ReelChef'; a GameToLaunch of
						// 'reelchef_x' gives 'reelchef', and the ignore-case compare below treats
						// the two as equal.
						string[] splitGameToLaunch = metaData.GameToLaunch.Split('_');
						string refreshedGame = splitGameToLaunch[0];
						// A mismatch requests a session restart first and then reports failure, so
						// failureCallback runs after the restart has been asked for.
						if(string.Compare(parentGame, refreshedGame, true) != 0)
						{
							Trace.TraceError("Error during slot game action recovery: new gameToLaunch[" + refreshedGame + "] does not match currentGame[" + parentGame + "]", true);
							DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.RestartSession();
							failureCallback();
						}					
						else
						{
							// Strip state is fetched only when none is held yet. The response goes
							// through ProcessNewStripState before successCallback, so the caller
							// resumes with the state already installed. An existing state is kept
							// unchanged.
							if(PlayerProgressManager.GetInstance().currentStripState == null)
							{
								Strip_GetState(delegate(DorveRo.Network.Models.Challenges.JourneyStateResponse state)
								{
									PlayerProgressManager.GetInstance().ProcessNewStripState(state);
									successCallback();
								},
								delegate()
								{
									Trace.TraceError("Error during slot game action recovery: Strip_GetState failed", true);
									failureCallback();
								},
								false); // don't try to recover again if this call fails
							}
							else
							{
								successCallback();
							}
						}
					}, 
					delegate()
					{
						Trace.TraceError("Error during slot game action recovery: Game_GetMetaData failed", true);
						failureCallback();
					},
					false); // don't try to recover again if this call fails
				}		
			}, delegate()
			{
					Trace.TraceError("Error during slot game action recovery: Startup failed", true);
					failureCallback();
			});
		}
		else
		{
			Trace.TraceError("Error during slot game action recovery: GameManager.GetInstance().GetMetaData was NULL", true);
			DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.RestartSession();
			failureCallback();
		}
	}

	/// <summary>
	/// The location may be null and is passed to the rewards controller unchanged. This failure
	/// handler and the ones in the reward methods that follow call failureCallback and give
	/// PerformRequest false, with no per-code branching.
	/// </summary>
	public void Rewards_GetAvailable(UnityEngine.Vector2? location, Action<IList<IAvailableReward>> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() => 
		{
			return Rewards.GetAvailableRewards(location); 
		}, transaction => {
			// The success handler relies on the transaction being exactly a Transaction over
			// List<AvailableReward>. The 'as' cast yields null for any other type, and reading
			// Response would then throw NullReferenceException inside the handler.
			var castedTransaction = transaction as DorveRo.Network.Transaction<List<DorveRo.Network.Models.AvailableReward>>;
			// the static cast to List<IAvailableReward> ain't gonna fly, so we gotta iterate
			List<IAvailableReward> list = castedTransaction.Response.Select(x => x as IAvailableReward).ToList();
			successCallback(list);
        }, _ => { failureCallback(); return false; }));
	}

	public void Rewards_GetPropertyData(UnityEngine.Vector2? location, Action<IList<IRewardPropertyData>> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Rewards.GetRewardsProperties(location);
		}, transaction => {
			var castedTransaction =  transaction as DorveRo.Network.Transaction<List<RewardPropertyData>>;
			// the static cast to List<IRewardPropertyData> ain't gonna fly, so we gotta iterate
			List<IRewardPropertyData> list = castedTransaction.Response.Select(x => x as IRewardPropertyData).ToList();
			successCallback(list);

        }, _ => { failureCallback(); return false; }));
	}

	public void Rewards_GetDetailsForReward(int rewardId, Action<IAvailableRewardDetails> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Rewards.GetAvailableRewardDetails(rewardId);
		}, transaction => {
			// The response model is passed on as its interface; only a reference conversion takes
			// place.
			IAvailableRewardDetails resultDTO = (transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.AvailableRewardDetails>).Response;
			successCallback(resultDTO);
        }, _ => { failureCallback(); return false; }));
	}

	/// <summary>
	/// Unlike the other reward calls, the failure side builds a typed error for the caller and
	/// returns the caller's own bool to PerformRequest, so the caller decides that result. Name and
	/// email reach the controller unchanged.
	/// </summary>
	public void Rewards_PurchaseReward(int rewardId, string firstName, string lastName, string email, Action<DorveRo.Rewards.IPurchasedReward> successCallback, Func<DorveRo.Rewards.IRewardPurchaseErrorResponse, bool> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Rewards.PurchaseReward(rewardId, firstName, lastName, email);
		}, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Purchases.PurchasedReward>).Response);
        }, transaction => { 
			// Starts from an empty error object so a non-JSON failure body still passes a non-null
			// object. A JSON body replaces it with the parsed error.
			DorveRo.Rewards.IRewardPurchaseErrorResponse response = new DorveRo.Network.Models.Error.RewardPurchaseErrorResponse();
			if (transaction.IsResponseJson())
			{
				response = transaction.GetResponse<DorveRo.Network.Models.Error.RewardPurchaseErrorResponse>();
			}
			return failureCallback(response); 
		}));
	}

	public void Rewards_GetPurchasedRewards(Action<IList<IPurchasedReward>> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Rewards.GetPurchasedRewards();
		}, transaction => {
			var castedTransaction = transaction as DorveRo.Network.Transaction<List<DorveRo.Network.Models.Purchases.PurchasedReward>>;
			// the static cast to List<IPurchasedReward> ain't gonna fly, so we gotta iterate
			IList<IPurchasedReward> list = castedTransaction.Response.Select(x => x as IPurchasedReward).ToList();
			successCallback(list);
        }, _ => { failureCallback(); return false; }));
	}

	public void Rewards_GetRewardPartnerRestrictions(Action<IList<IRewardRestriction>> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Rewards.GetRestrictions();
		}, transaction => {
			var castedTransaction = transaction as DorveRo.Network.Transaction<List<DorveRo.Network.Models.RewardRestriction>>;
			// the static cast to List<IRewardRestriction> ain't gonna fly, so we gotta iterate
			IList<IRewardRestriction> list = castedTransaction.Response.Select(x => x as IRewardRestriction).ToList();
			successCallback(list);
        }, _ => { failureCallback(); return false; }));
	}

	/// <summary>
	/// The refund comes back as an untyped object. Its string form is logged, then parsed with
	/// decimal.TryParse under the current culture. Example: response text '250' passes 250m, while
	/// text that does not parse, such as 'n/a', passes 0 instead of failing, so a zero refund and
	/// an unreadable reply look the same to the caller.
	/// </summary>
	public void Rewards_CancelReward(int transactionId, Action<decimal> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Rewards.CancelRewardTransaction(transactionId);
		}, transaction => {
			var castedTransaction = transaction as DorveRo.Network.Transaction<object>;
			Trace.TraceInformation("Reward cancel refund parsed value = " + castedTransaction.Response.ToString());
			decimal refundValue = 0;
			decimal refundValueOut = Decimal.TryParse(castedTransaction.Response.ToString(), out refundValue) ? refundValue : 0;
			successCallback(refundValueOut);
        }, _ => { failureCallback(); return false; }));
	}

	public void IAP_GetPurchasableProducts(PurchaseBundlesType bundlesType, Action<List<PurchaseBundle>> successCallback, Action<int?, string> failureCallback)
	{
        // The perf 'start' mark is closed by an 'end' on every path: in the local StarterPack
        // branch, and in both the success and failure handlers of the server path. The pair
        // therefore brackets the whole wait.
        Trace.Write("start", "perf/Network/GetPurchaseableProducts");
        // StarterPack never reaches the server. One bundle is built here and successCallback runs
        // synchronously, before this method returns, whereas every other bundle type answers later
        // from the coroutine. Callers must handle both timings.
        if (bundlesType == PurchaseBundlesType.StarterPack)
        {
            PurchaseBundle bundle = new PurchaseBundle()
            {
                Type = 1,
                Id = 2,
                CreditsTotal = 140000,
                BaseCredits = 70000,
                USDAmount = 4.99m,
                USDOriginalValue = 9.99m
            };

            var bundles = new List<PurchaseBundle>();
            bundles.Add(bundle);
            successCallback.Invoke(bundles);
            Trace.Write("end", "perf/Network/GetPurchaseableProducts");
        }
        else
        {
            StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
            {
                return Purchase.GetBundles(bundlesType);
            }, transaction =>
            {
                Trace.Write("end", "perf/Network/GetPurchaseableProducts");
                successCallback((transaction as DorveRo.Network.Transaction<List<PurchaseBundle>>).Response);
            }, transaction =>
            {
                Trace.Write("end", "perf/Network/GetPurchaseableProducts");
                failureCallback(transaction.ErrorCode, transaction.ErrorString);
                return false;
            }));
        }
		
	}

	/// <summary>
	/// Same shape as the server path of IAP_GetPurchasableProducts, but the reply is a single
	/// PurchaseBundlesPlus object and there is no local StarterPack case.
	/// </summary>
	public void IAP_GetPurchasableProductsPlus(PurchaseBundlesType bundlesType, Action<PurchaseBundlesPlus> successCallback, Action<int?, string> failureCallback)
	{
		Trace.Write("start", "perf/Network/GetPurchaseableProductsPlus");
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Purchase.GetBundlesPlus(bundlesType);
		}, transaction => {
			Trace.Write("end", "perf/Network/GetPurchaseableProductsPlus");
			successCallback((transaction as DorveRo.Network.Transaction<PurchaseBundlesPlus>).Response);
		}, transaction =>
		{
			Trace.Write("end", "perf/Network/GetPurchaseableProductsPlus");
			failureCallback(transaction.ErrorCode, transaction.ErrorString);
			return false;
		}));
	}

	/// <summary>
	/// Posts a store receipt for server validation and wraps the PurchaseResponse in an
	/// IAPValidationResult. The Google and Amazon overloads below repeat this body with their own
	/// request types, and overload resolution on the request's static type picks which PostPurchase
	/// runs.
	/// </summary>
	public void IAP_ValidatePurchaseReceipt(PurchaseRequestApple purchaseRequest, Action<IAPValidationResult> successCallback, Action<int?, string> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Purchase.PostPurchase(purchaseRequest);
		}, transaction => {
			IAPValidationResult iapValidationResult = new IAPValidationResult(((DorveRo.Network.Transaction<PurchaseResponse>)transaction).Response);
			successCallback(iapValidationResult);
		}, transaction =>
		{
			// Failure
			failureCallback(transaction.ErrorCode, transaction.ErrorString);
			// The caller is told first, then PerformRequest gets false for a 401 and true for
			// every other code. That includes a missing code, because a null int? never equals
			// 401.
			if (transaction.ErrorCode == 401)
			{
				return false;
			}

			return true;
		}));
	}

	/// <summary>
	/// Identical to the Apple overload apart from the request type passed to PostPurchase.
	/// </summary>
	public void IAP_ValidatePurchaseReceipt(PurchaseRequestGoogle purchaseRequest, Action<IAPValidationResult> successCallback, Action<int?, string> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Purchase.PostPurchase(purchaseRequest);
		}, transaction => {
			IAPValidationResult iapValidationResult = new IAPValidationResult(((DorveRo.Network.Transaction<PurchaseResponse>)transaction).Response);
			successCallback(iapValidationResult);
		}, transaction =>
		{
			// Failure
			failureCallback(transaction.ErrorCode, transaction.ErrorString);
			if (transaction.ErrorCode == 401)
			{
				return false;
			}

			return true;
		}));
	}

	public void IAP_ValidatePurchaseReceipt(PurchaseRequestAmazon purchaseRequest, Action<IAPValidationResult> successCallback, Action<int?, string> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Purchase.PostPurchase(purchaseRequest);
		}, transaction => {
			IAPValidationResult iapValidationResult = new IAPValidationResult(((DorveRo.Network.Transaction<PurchaseResponse>)transaction).Response);
			successCallback(iapValidationResult);
		}, transaction =>
		{
			// Failure
			failureCallback(transaction.ErrorCode, transaction.ErrorString);
			if (transaction.ErrorCode == 401)
			{
				return false;
			}

			return true;
		}));
	}

	/// <summary>
	/// Takes the request as an interface, rebuilds the concrete request type from its receipt and
	/// its second property, and posts that object. Success and failure handling match the other
	/// receipt overloads.
	/// </summary>
	public void IAP_ValidatePurchaseReceipt(IPurchaseRequestFacebook purchaseRequest, Action<IAPValidationResult> successCallback, Action<int?, string> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Purchase.PostPurchase(new DorveRo.MyVegas.Mobile.Network.Models.Purchases.PurchaseRequestFacebook(purchaseRequest.PurchaseReceipt, purchaseRequest.KontagentInfo));
		}, transaction => {
			IAPValidationResult iapValidationResult = new IAPValidationResult(((DorveRo.Network.Transaction<PurchaseResponse>)transaction).Response);
			successCallback(iapValidationResult);
		}, transaction =>
		{
			// Failure
			failureCallback(transaction.ErrorCode, transaction.ErrorString);
			if (transaction.ErrorCode == 401)
			{
				return false;
			}

			return true;
		}));
	}

	/// <summary>
	/// Spin purchases return a PurchasePackageSpin directly rather than an IAPValidationResult. The
	/// 401 versus other-code split on failure matches the receipt methods.
	/// </summary>
	public void IAP_ValidatePurchaseSpinReceipt(PurchaseSpinRequestApple purchaseRequest, Action<PurchasePackageSpin> successCallback, Action<int?, string> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return Purchase.PostSpinPurchase(purchaseRequest);
				}, transaction =>
				{
					successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.Purchases.PurchasePackageSpin>)transaction).Response);
				}, transaction =>
				{
					// Failure
					failureCallback(transaction.ErrorCode, transaction.ErrorString);
					if (transaction.ErrorCode == 401)
					{
						return false;
					}

					return true;
				}));
	}

	public void IAP_ValidatePurchaseSpinReceipt(PurchaseSpinRequestGoogle purchaseRequest, Action<PurchasePackageSpin> successCallback, Action<int?, string> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Purchase.PostSpinPurchase(purchaseRequest);
		}, transaction =>
		{
			successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.Purchases.PurchasePackageSpin>)transaction).Response);
		}, transaction =>
		{
				// Failure
				failureCallback(transaction.ErrorCode, transaction.ErrorString);
			if (transaction.ErrorCode == 401)
			{
				return false;
			}

			return true;
		}));
	}

	public void IAP_ForgePurchaseSpin(DorveRo.Network.Models.Purchases.PurchaseSpinRequestGoogle purchaseRequest, Action<DorveRo.Network.Models.Purchases.PurchasePackageSpin> successCallback, Action<int?, string> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return null;
				}, transaction =>
				{
					successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.Purchases.PurchasePackageSpin>)transaction).Response);
				}, transaction =>
				{
					// Failure
					failureCallback(transaction.ErrorCode, transaction.ErrorString);
					if (transaction.ErrorCode == 401)
					{
						return false;
					}

					return true;
				}));
	}

	public void IAP_ForgePurchase(string productId, Action<IAPValidationResult> successCallback, Action<int?, string> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return null;
				}, transaction => {
					IAPValidationResult iapValidationResult = new IAPValidationResult(((DorveRo.Network.Transaction<PurchaseResponse>)transaction).Response);
					successCallback(iapValidationResult);
				}, transaction =>
				{
					// Failure
					failureCallback(transaction.ErrorCode, transaction.ErrorString);
					if (transaction.ErrorCode == 401)
					{
						return false;
					}

					return true;
				}));
		
	}

	/// <summary>
	/// Amazon counterpart of the spin receipt methods above, with the same 401 split.
	/// </summary>
	public void IAP_ValidatePurchaseSpinReceipt(PurchaseSpinRequestAmazon purchaseRequest, Action<PurchasePackageSpin> successCallback, Action<int?, string> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return Purchase.PostSpinPurchase(purchaseRequest);
				}, transaction =>
				{
					successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.Purchases.PurchasePackageSpin>)transaction).Response);
				}, transaction =>
				{
					// Failure
					failureCallback(transaction.ErrorCode, transaction.ErrorString);
					if (transaction.ErrorCode == 401)
					{
						return false;
					}

					return true;
				}));
	}

	/// <summary>
	/// Only a 403 reaches failureCallback, and that case returns true. Every other failure returns
	/// false and the caller gets no callback from this method.
	/// </summary>
	public void BonusPurchaseSpin_Claim(Action<DorveRo.Network.Models.Common> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return Purchase.ClaimPurchaseSpin();
				}, transaction =>
				{
					if (successCallback == null)
					{
						Trace.TraceError("NULL Callback!!:");
					}
					successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.Common>)transaction).Response);
				}, transaction =>
				{
			// Failure
			if (transaction.ErrorCode == 403)
					{
						failureCallback();
						return true;
					}
					return false;
				}));
	}

	/// <summary>
	/// Same failure split as BonusPurchaseSpin_Claim: a 403 calls failureCallback and returns true;
	/// any other code returns false with no callback.
	/// </summary>
	public void DailyBonus_Spin(Action<DorveRo.Network.Models.DailyBonusSpin> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return DailyBonus.SpinWheel();
				}, transaction => {
					if (successCallback == null)
					{
						Trace.TraceError("NULL Callback!!:");
					}
					successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.DailyBonusSpin>)transaction).Response);
				}, transaction => {
			// Failure
			if (transaction.ErrorCode == 403)
					{
						failureCallback();
						return true;
					}
					return false;
				}));
	}

	/// <summary>
	/// Takes no failure callback; a failed claim only returns false to PerformRequest.
	/// </summary>
	public void DailyBonus_Claim(Action<DorveRo.Network.Models.Common> successCallback)
	{                                                                                                                                                                                                                             
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return DailyBonus.ClaimResult();
				}, transaction =>
				{
					successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.Common>)transaction).Response);
				}, transaction => { return false; })
			);
	}

	/// <summary>
	/// Updates the timer before successCallback runs, so the caller already sees the next collect
	/// time in TimedBonusManager.
	/// </summary>
	public void HourlyBonus_Collect(Action<DorveRo.Network.Models.Responses.HourlyBonusCollectResponse> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return HourlyBonus.Collect();
				}, transaction => {
					DorveRo.Network.Models.Responses.HourlyBonusCollectResponse response = (transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Responses.HourlyBonusCollectResponse>).Response;
					// ToUniversalTime treats a Local or Unspecified DateTime as local time and
					// converts it, and leaves a Utc one unchanged, so the manager always receives
					// a UTC time.
					TimedBonusManager.GetInstance().SetHourlyBonus(response.NextHourlyBonusCollectAt.ToUniversalTime());
					successCallback(response);
				}, transaction => {
			// Failure;
			failureCallback();
					return false;
				}));
	}

	/// <summary>
	/// The caller's handler sees only parsed JSON errors that are not 401, and its bool becomes the
	/// result given to PerformRequest. A 401 or a non-JSON body returns false, and the caller gets
	/// no callback.
	/// </summary>
	public void Coupon_Redeem(string coupon, Action<DorveRo.Network.Models.CouponRedemption> successCallback, Func<DorveRo.Network.Models.Error.CouponRedemptionErrorResponse, bool> failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return Coupon.PostCouponRedemption(coupon);
				}, transaction => 
				{
			successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.CouponRedemption>)transaction).Response);
		}, transaction =>
		{
			// Failure
			if (transaction.IsResponseJson() && transaction.ErrorCode != 401)
			{
				return failureCallback(transaction.GetResponse<DorveRo.Network.Models.Error.CouponRedemptionErrorResponse>());
			}
			return false;
		}));
	}
	
	/// <summary>
	/// Sets the next video-ad time from NextCollectAt as sent, with no UTC conversion unlike the
	/// hourly bonus. The new balances then reach the caller through BalancesAdapter.
	/// </summary>
	public void VideoBonus_Collect(Action<DorveRo.Network.IBalances> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					return VideoBonus.PostVideoBonus();
				}, transaction =>
				{
					DorveRo.Network.Models.RecurringBonusResult bonusResult = (transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.RecurringBonusResult>).Response;
					TimedBonusManager.GetInstance().SetVideoAdBonus(bonusResult.NextCollectAt);
					successCallback(new BalancesAdapter(bonusResult.Balances));
		}, transaction =>
		{
			failureCallback();
			return false;
		}));
	}

	/// <summary>
	/// Finds the controller twice, once to build the request and once to parse the reply. Both
	/// lookups use the same name, so they resolve to the same controller unless ByGameName is
	/// rebuilt in between. allowRecovery goes through to PerformRequest; RecoverForSlotGameAction
	/// passes false.
	/// </summary>
	public void Game_GetMetaData(string gameName, Action<IGameModelsMetaData> successCallback, Action failureCallback, bool allowRecovery = true)
	{
		StartCoroutine(DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() => { return Games.Find(gameName).GetMetaData(); }, (transaction) =>
		{
			successCallback(Games.Find(gameName).ExtractMetaData(transaction));
		}, _ => { failureCallback(); return false; }, allowRecovery));
	}

	/// <summary>
	/// Sends the controller's own payline count with the caller's wager per line. The controller's
	/// ExtractSpinResult turns the transaction into the shared SpinResult model.
	/// </summary>
	public void Slots_Spin(string gameName, long wagerPerLine, int numPaylines, Action<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult> successCallback, Action failureCallback, string gameID = "")
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.Find(gameName).SpinReel(Games.NumPayLines(gameName), wagerPerLine);
		}, transaction => 
		{
			successCallback(Games.Find(gameName).ExtractSpinResult(transaction));
		}, _ => { failureCallback(); return false; }));
	}

	/// <summary>
	/// Sends the remaining free spins and the running totals array as given. Parsing goes through
	/// the controller's ExtractFreeSpinResult.
	/// </summary>
	public void Slots_FreeSpin(string gameName, long wagerPerLine, int freeSpinsRemaining, Int32[] freeSpinTotals, Action<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult> successCallback, Action failureCallback, string gameID = "")
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.Find(gameName).FreeSpin(Games.NumPayLines(gameName), wagerPerLine, freeSpinsRemaining, freeSpinTotals);
		}, transaction => 
		{
			successCallback(Games.Find(gameName).ExtractFreeSpinResult(transaction));
		}, _ => { failureCallback(); return false; }));
	}

	/// <summary>
	/// Matches the name with a case-sensitive switch, unlike Find, so only exactly 'Beanstalk'
	/// sends a request. Any other spelling logs an error and the factory returns null. The success
	/// switch repeats the match to wrap the Beanstalk DTO in a RespinResult, and calls nothing for
	/// other names.
	/// </summary>
	public void Slots_ReSpin(string gameName, Action<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					switch (gameName)
					{
					case "Beanstalk": return Games.BeanstalkController.ReSpin();
					default: PSLog.LogError(this, "Attempt to call Slots_ReSpin with unknown gameName[" + gameName + "]", true, false); return null;
					}
				}, (transaction) =>
				{
					switch (gameName)
					{
					case "Beanstalk":
						successCallback(new EvvaRel.Games.Beanstalk.RespinResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Beanstalk.ReelSpinDTO_Respin>)transaction).Response));
						break;
					}
				}, _ => { failureCallback(); return false; }));
	}

	/// <summary>
	/// Same shape as Slots_ReSpin. The success side must match the same exact name so its cast
	/// targets the spin-until-win DTO that the Velnonex controller's request produces.
	/// </summary>
	public void Slots_SpinTilWinSpin(string gameName, Action<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
				{
					// Only Velnonex spins until a win. Other names are logged and the request
					// factory returns null.
					switch (gameName)
					{
					case "Velnonex": return Games.VelnonexController.SpinTilWinSpin();
					default: PSLog.LogError(this, "Attempt to call Slots_SpinTilWinSpin with unknown gameName[" + gameName + "]", true, false); return null;
					}
				}, (transaction) =>
				{
					switch (gameName)
					{
					case "Velnonex":
						successCallback(new EvvaRel.Games.Velnonex.STWSpinResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Galba.SpinTilWinSpinResultDTO>)transaction).Response));
						break;
					}
				}, _ => { failureCallback(); return false; }));
	}

	/// <summary>
	/// Only the exact name 'CaddyShaq' sends a request. Its DTO is wrapped in that game's own
	/// SpinResult type, and other names log and return null from the factory.
	/// </summary>
	public void Slots_ShaqSpin(string gameName, long wagerPerLine, int freeSpinsRemaining, Int32[] freeSpinTotals, Action<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult> successCallback, Action failureCallback, string gameID = "")
	{
		StartCoroutine(DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() =>
				{
					switch (gameName)
					{
					case "CaddyShaq":
						return Games.CaddyShaqController.ShaqSpin(); default:
						PSLog.LogError(this, "Attempt to call Slots_ShaqSpin with unknown gameName[" + gameName + "]", true, false);
						return null;
					}
				}, (transaction) =>
				{
					switch (gameName)
					{
					case "CaddyShaq":
						successCallback(new EvvaRel.Games.CaddyShaq.SpinResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.CaddyShaq.ShaqSpinResultDTO>)transaction).Response));
					break;
					}
				}, _ => { failureCallback(); return false; }));
	}

	/// <summary>
	/// Three games take a free-spin choice, matched case-sensitively: 'Reelchef', 'Panda' and
	/// 'MirageWildlife'. Panda and Reelchef share the typical FreeSpinPackageDTO while
	/// MirageWildlife has its own, which is why the success switch groups them. An unmatched name
	/// returns null from the factory without logging, and the success switch then calls nothing.
	/// </summary>
	public void Slots_SelectChoice(string gameName, string choice, Action<FreeSpinSelectResult> successCallback, Action failureCallback, string gameID = "")
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			switch (gameName)
			{
			case "Reelchef": return Games.ReelChefController.selectChoice(choice);
			case "Panda": return Games.PandaController.selectChoice(choice);
			case "MirageWildlife": return Games.MirageWildlifeController.selectChoice(choice);

			default: return null;
			}
		}, transaction =>
		{
			switch (gameName)
			{
			case "Panda":
			case "Reelchef":
				successCallback(new FreeSpinSelectResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.TypicalDTO.FreeSpinPackageDTO>)transaction).Response));
				break;

			case "MirageWildlife":
				successCallback(new FreeSpinSelectResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.MirageWildlife.FreeSpinPackageDTO >)transaction).Response));
				break;

			default:
				break;
			}

		}, transaction =>
		{
			failureCallback();
			return false;
		}));
	}

	/// <summary>
	/// The Excalibur bonus calls pass the server's BonusGameResultDTO back unwrapped. The claim
	/// goes through as a decimal, unchanged.
	/// </summary>
	public void Excalibur_WheelBonus_Spin(int numAdvance, bool justShowedChipWheel, bool justShowedMultiplierWheel, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ExcaliburController.WheelBonusSpin(numAdvance, justShowedChipWheel, justShowedMultiplierWheel, clear, claim); 
		}, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
		}, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	public void Excalibur_WheelBonus_Clear(decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ExcaliburController.WheelBonusClear(claim); 
		}, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	public void Excalibur_PickBonus_Pick(int[] pickIDs, int[] multiplierPickIDs, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ExcaliburController.PickBonusPick(pickIDs, multiplierPickIDs, clear, claim); 
		}, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// Uses NewYorkController, the field holding the Melribex controller. Unlike Excalibur, this
	/// wheel spin takes no wheel-shown flags.
	/// </summary>
	public void MELRIBEX_WheelBonus_Spin(int numAdvance, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.NewYorkController.WheelBonusSpin(numAdvance, clear, claim); 
        }, transaction =>
		{
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	public void MELRIBEX_WheelBonus_Clear(decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.NewYorkController.WheelBonusClear(claim); 
        }, transaction =>
		{
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	public void MELRIBEX_PickBonus_Pick(int[] pickIDs, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.NewYorkController.PickBonusPick(pickIDs, clear, claim); 
        }, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// The claim is cast to long before sending, which truncates toward zero: 12.9m becomes 12 and
	/// -3.7m becomes -3. A value outside the long range throws OverflowException in the factory,
	/// because decimal-to-integer casts always check range.
	/// </summary>
	public void ReelChef_WheelBonus_Spin(int numAdvance, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ReelChefController.WheelBonusSpin(numAdvance, clear, (long)claim); 
        }, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	public void ReelChef_WheelBonus_Clear(decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ReelChefController.WheelBonusClear((long)claim); 
        }, transaction => 
		{
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// Both callbacks are optional here. The claim is sent only as a flag that is true for any
	/// non-zero amount: 0.00m gives false and 0.01m gives true.
	/// </summary>
	public void ReelChef_PickBonus_Pick(int[] pickIDs, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback = null, Action failureCallback = null)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ReelChefController.PickBonusPick(pickIDs, clear, claim != 0.00m); 
        }, transaction => {
			if (successCallback != null)
			{
				successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
			}
        }, transaction => 
		{
			if (failureCallback != null)
			{
				failureCallback();
			}

			return false;
        }));
	}

	/// <summary>
	/// Passes the marked elements, the wave count, the optional missile count (null allowed) and
	/// the claim amount to the controller as given.
	/// </summary>
	public void Panda_MissileBonus_MissileAdvance(int[][] elementMarks, int wavesToAdvance, int? clearWithMissileCount, decimal moneyToClaim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.PandaController.MissileBonusAdvance(elementMarks, wavesToAdvance, clearWithMissileCount, moneyToClaim); 
        }, transaction =>
		{
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}


	public void Mirage_WheelBonus_Spin(bool justShowedChipWheel, bool justShowedMultiplierWheel, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.MirageController.WheelBonusSpin(justShowedChipWheel, justShowedMultiplierWheel, clear, claim); 
        }, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	public void Mirage_PickBonus_Pick(int[] pickIDs, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.MirageController.PickBonusPick(pickIDs, clear, claim); 
        }, transaction =>
		{
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// Routes by exact, case-sensitive name. Luxor and MonsterManiacs send the picks and claim,
	/// while 'Piratescove' sends PickComplete, which takes no arguments. Every handled game is read
	/// as a BonusGameResultDTO and wrapped in PickBonusPickResult; an unhandled name logs and
	/// returns null from the factory.
	/// </summary>
	public void Generic_PickBonus_Pick(string gameName, int[] pickIDs, bool clear, decimal claim, Action<IPickResult> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			switch (gameName)
			{
			case "Luxor": return Games.LuxorController.PickBonusPick(pickIDs, clear, claim);
			case "MonsterManiacs": return Games.MonsterManiacsController.PickGamePick(pickIDs, clear, claim);
			case "Piratescove": return Games.PiratesCoveController.PickComplete();

			default:
			{
				Trace.TraceError(string.Format("DotNetMobileServer::Generic_PickBonus_Pick: {0} game is unhandled!", gameName));
				return null;
            }
			}
		}, transaction => 
		{
			successCallback(new EvvaRel.Games.Generic.PickBonusPickResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>)transaction).Response));
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// The command is lower-cased before matching, so 'WheelClaimCurrent' and 'wheelclaimcurrent'
	/// both work; ToLower uses the current culture. Each command returns a different DTO type, so
	/// the success switch lower-cases again and casts to the type its own request produced.
	/// </summary>
	public void Luxor_WheelBonus_Spin(int numAdvance, bool clear, decimal claim, string command, Action<EvvaRel.Games.Generic.WheelBonusSpinResult> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			switch (command.ToLower())
			{
			case "wheelclaimcurrent": return Games.LuxorController.WheelClaimCurrent(); 
			case "wheelretryeager": return Games.LuxorController.WheelRetryEager();
			case "wheelretrylazy": return Games.LuxorController.WheelRetryLazy();

			default:
				{
					PSLog.LogError(this, "Attempt to call Generic_WheelBonus_Spin with unknown command[" + command + "]", true, false);
					return null;
				}
			}
		}, transaction =>
		{
			switch (command.ToLower())
			{
			case "wheelclaimcurrent":   successCallback(new EvvaRel.Games.Generic.WheelBonusSpinResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>)transaction).Response)); break;
			case "wheelretryeager":     successCallback(new EvvaRel.Games.Generic.WheelBonusSpinResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Luxor.WheelRetryEagerResponseDTO>)transaction).Response)); break;
			case "wheelretrylazy":      successCallback(new EvvaRel.Games.Generic.WheelBonusSpinResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Luxor.WheelRetryLazyResponseDTO>)transaction).Response)); break;
			}

		}, transaction =>
			{
				failureCallback();
				return false;
			}));
	}

		/// <summary>
		/// Sends WheelShown and reports success with no payload.
		/// </summary>
		public void Luxor_WheelBonus_SpinFirst(int numAdvance, bool clear, decimal claim, string command, Action successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
				return Games.LuxorController.WheelShown();
		}, transaction =>
		{
				successCallback();
		}, transaction =>
		{
			failureCallback();
			return false;
		}));
	}

	/// <summary>
	/// Wraps the DTO in the generic WheelBonusSpinResult, so callers get the same result type as
	/// Luxor's wheel.
	/// </summary>
	public void MonsterManiacs_WheelBonus_Spin(bool justShowedClip, bool justShowedMultiplier, bool clear, decimal claim, Action<EvvaRel.Games.Generic.WheelBonusSpinResult> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.MonsterManiacsController.WheelAdvance(justShowedClip, justShowedMultiplier, clear, claim); 
        }, transaction =>
		{
			successCallback(new EvvaRel.Games.Generic.WheelBonusSpinResult(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>)transaction).Response));
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// Same WheelAdvance shape as MonsterManiacs, but passes the raw DTO to the caller.
	/// </summary>
	public void Pirates_RingBonus_Spin(bool justShowedClip, bool justShowedMultiplier, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.PiratesCoveController.WheelAdvance(justShowedClip, justShowedMultiplier, clear, claim); 
        }, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// The bool selects high (true) or low (false); the reply DTO is wrapped in
	/// HiLoBonusAdvanceResponse.
	/// </summary>
	public void Frontier_Hilo_Advance(bool high, Action<EvvaRel.Games.Frontier.HiLoBonusAdvanceResponse> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.FrontierController.HiLoAdvance(high); 
        }, transaction => {
			successCallback(new EvvaRel.Games.Frontier.HiLoBonusAdvanceResponse(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Frontier.HiLoPlayResultDTO>)transaction).Response));
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// No failure callback: a failed acknowledgement returns false and the caller is not told.
	/// </summary>
	public void Frontier_Hilo_Acknowledge_Gameover(int knownMoneyWon, Action successCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.FrontierController.HiLoAcknowledgeGameOver(knownMoneyWon);
		}, transaction => 
		{
			successCallback();
		}, transaction => { return false; }));
	}

	/// <summary>
	/// Pick A and Pick B are separate server steps with their own DTOs, and each wraps its DTO in
	/// its own response type.
	/// </summary>
	public void Frontier_MatchBonus_PickA(int index, Action<EvvaRel.Games.Frontier.PickBonusPickGameAResponse> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.FrontierController.MatchBonusPickA(index); 
        }, transaction => {
			successCallback(new EvvaRel.Games.Frontier.PickBonusPickGameAResponse(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Frontier.PickAResponseDTO>)transaction).Response));
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	public void Frontier_MatchBonus_PickB(int index, Action<EvvaRel.Games.Frontier.PickBonusPickGameBResponse> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.FrontierController.MatchBonusPickB(index); 
        }, transaction => {
			successCallback(new EvvaRel.Games.Frontier.PickBonusPickGameBResponse(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Frontier.PickBResponseDTO>)transaction).Response));
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// DaysRemaining is a float converted to decimal. The conversion keeps at most seven
	/// significant digits (2.5f gives 2.5m) and throws OverflowException for NaN or infinity.
	/// </summary>
	public void Atw_HogGameOver(float DaysRemaining, int ObjectsFound, Action<DorveRo.Network.Models.Games.Atw.HiddenObjectGameCompleteResponseDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.AroundTheWorldController.HiddenObjectGameComplete((decimal)DaysRemaining, ObjectsFound); 
        }, transaction =>
		{
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Atw.HiddenObjectGameCompleteResponseDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	public void Atw_AckGameOver(Action<DorveRo.Network.Models.Games.Atw.AckGameOverResponseDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.AroundTheWorldController.AcknowledgeGameOver(); 
        }, transaction => 
		{
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Atw.AckGameOverResponseDTO>).Response);
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// Success carries no data; the caller only learns that the rewind was accepted.
	/// </summary>
	public void Atw_Rewind(Action successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.AroundTheWorldController.RespondWithRewind(); 
        }, transaction => 
		{
			successCallback();
		}, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	public void CP_ChoosePlanet(int PlanetID, Action<DorveRo.Network.Models.Games.CrystalPlanet.PlanetChoiceResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.CrystalPlanetController.ChoosePlanet(PlanetID); 
		}, transaction => { successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.CrystalPlanet.PlanetChoiceResultDTO>).Response); }
		, transaction =>
		{
			failureCallback();
			return false;
		}));
	}

	/// <summary>
	/// Named as a pick bonus, but the reply is read as the dig-bonus DTO type.
	/// </summary>
	public void CrystalPlanet_PickBonus_DigGameAdvance(int[] pickIDs, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.CrystalPlanet.DigBonusAdvanceResponseDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.CrystalPlanetController.PickBonusPick(pickIDs, clear, claim); 
		}, transaction => { successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.CrystalPlanet.DigBonusAdvanceResponseDTO>).Response); },
		transaction => { failureCallback(); return false; }));
	}

	public void CrystalPlanet_ClaimAndClearSectorPrize(Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.CrystalPlanetController.SectorPrize(); 
		}, transaction => { successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response); },
		transaction => { failureCallback(); return false; }));
	}

	/// <summary>
	/// failureCallback defaults to null and is checked before use. Score goes to DDGameComplete as
	/// a float.
	/// </summary>
	public void VALRALIN_SongGameComplete(float Score, Action<DorveRo.Network.Models.Games.VALRALIN.SongGameCompleteResponseDTO> successCallback, Action failureCallback = null)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.VALRALINController.DDGameComplete(Score); 
		}, transaction => { successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.VALRALIN.SongGameCompleteResponseDTO>).Response); },
		transaction => { if (failureCallback != null) failureCallback(); return false; }));
	}

	public void VALRALIN_AckGameOver(Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.VALRALINController.AcknowledgeGameOver(); 
		}, transaction => { successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response); },
		transaction => { failureCallback(); return false; }));
	}

	/// <summary>
	/// The claim is cast to ulong, truncating toward zero: 7.9m sends 7 and -0.5m sends 0, but -1m
	/// or lower throws OverflowException in the factory.
	/// </summary>
	public void EvmelorTwo_DiceBonus_Advance(int throws, bool clear, decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.EvmelorTwoController.DiceThrow(throws, clear, (ulong)claim); 
        }, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	public void EvmelorTwo_DiceBonus_Clear(decimal claim, Action<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.EvmelorTwoController.DiceClear((ulong)claim); 
        }, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>).Response);
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// The raw arguments are first wrapped in a SwipeBonusMusketeerAdvanceRequest, and only its
	/// DataContract is sent.
	/// </summary>
	public void Glee_SwipeBonus_Advance(decimal[][] creditWaveDropClaim, int stars, decimal winMoney, int waves, decimal[] consolation, Action<DorveRo.Network.Models.Games.Glee.MusketeerAdvanceResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.GleeController.MusketeerAdvance(new EvvaRel.Games.Glee.SwipeBonusMusketeerAdvanceRequest(creditWaveDropClaim, stars, winMoney, waves, consolation).DataContract); 
        }, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Glee.MusketeerAdvanceResultDTO>).Response);
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	public void Glee_CriticsPrize_Acknowledge(Action<DorveRo.Network.Models.Games.Glee.CriticsPrizeAcknowledgeResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.GleeController.CriticsPrizeAcknowledge(); 
        }, transaction => {
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Glee.CriticsPrizeAcknowledgeResultDTO>).Response);
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// moveQuality is passed through as a string; the reply DTO is wrapped in
	/// GolfBonusAdvanceResponse.
	/// </summary>
	public void CaddyShaq_GolfBonus_Advance(string moveQuality, Action<EvvaRel.Games.CaddyShaq.GolfBonusAdvanceResponse> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.CaddyShaqController.GolfAdvance(moveQuality); 
        }, transaction => {
			successCallback(new EvvaRel.Games.CaddyShaq.GolfBonusAdvanceResponse(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.CaddyShaq.GolfAdvanceResult2DTO>)transaction).Response));
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	public void CaddyShaq_GolfBonus_AckGolfGameOver(decimal winMoney, Action<DorveRo.Network.Models.Games.CaddyShaq.GolfGameOverResultDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.CaddyShaqController.AckGolfGameOver(winMoney); 
        }, transaction => { 
			successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.CaddyShaq.GolfGameOverResultDTO>).Response);
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	public void CaddyShaq_GolfBonus_Skip(Action<EvvaRel.Games.CaddyShaq.SkippedGolfBonusResponse> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.CaddyShaqController.Skip(); 
        }, transaction => {
			successCallback(new EvvaRel.Games.CaddyShaq.SkippedGolfBonusResponse(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.CaddyShaq.GolfSkipResultDTO>)transaction).Response));
        }, transaction => 
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// Set and Clear take only a success callback; a failure returns false and is not reported to
	/// the caller.
	/// </summary>
	public void ChinaMystery_BalanceOfFortune_Set(Action successCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ChinaMysteryController.SetBalanceOfFortune(); 
		}, transaction => { successCallback(); },
		transaction => { return false; }));
	}

	public void ChinaMystery_BalanceOfFortune_Clear(Action successCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ChinaMysteryController.ClearBalanceOfFortune(); 
		}, transaction => { successCallback(); },
		transaction => { return false; }));
	}

	public void ChinaMystery_BalanceOfFortune_CashOutAndClear(Action<DorveRo.Network.Models.Games.Garvetra.ChinaMystery.BalanceOfFortuneClaimResult> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ChinaMysteryController.BalanceOfFortuneCashOutAndClear();
		}, transaction => { successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Garvetra.ChinaMystery.BalanceOfFortuneClaimResult>).Response); },
		transaction => { failureCallback(); return false; }));
	}

	public void ChinaMystery_BalanceOfFortune_Create(Action<DorveRo.Network.Models.Games.Garvetra.ChinaMystery.BalanceOfFortuneState> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ChinaMysteryController.CreateBalanceOfFortune();
		}, transaction => { successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Garvetra.ChinaMystery.BalanceOfFortuneState>).Response); },
		transaction => { failureCallback(); return false; }));
	}

	/// <summary>
	/// Mirrors the ChinaMystery balance-of-fortune calls, using LionFestivalController and its own
	/// result types.
	/// </summary>
	public void LionFestival_BalanceOfFortune_Set(Action successCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.LionFestivalController.SetBalanceOfFortune(); 
		}, transaction => { successCallback(); },
		transaction => { return false; }));
	}

	public void LionFestival_BalanceOfFortune_Clear(Action successCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.LionFestivalController.ClearBalanceOfFortune(); 
		}, transaction => { successCallback(); },
		transaction => { return false; }));
	}

	public void LionFestival_BalanceOfFortune_CashOutAndClear(Action<DorveRo.Network.Models.Games.Garvetra.LionFestival.BalanceOfFortuneClaimResult> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.LionFestivalController.BalanceOfFortuneCashOutAndClear();
		}, transaction => { successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Garvetra.LionFestival.BalanceOfFortuneClaimResult>).Response); },
		transaction => { failureCallback(); return false; }));
	}

	public void LionFestival_BalanceOfFortune_Create(Action<DorveRo.Network.Models.Games.Garvetra.LionFestival.BalanceOfFortuneState> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.LionFestivalController.CreateBalanceOfFortune();
		}, transaction => { successCallback((transaction as DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Garvetra.LionFestival.BalanceOfFortuneState>).Response); },
		transaction => { failureCallback(); return false; }));
	}

	/// <summary>
	/// Here claim is a bool, not an amount. The four arguments reach WheelBonusSpin in the same
	/// order they are declared.
	/// </summary>
	public void ValraVex_BonusWheelSpin(bool acknowledgeGameEndingSpin, int advanceWheel, bool claim, bool clear,
			Action<DorveRo.Network.Models.Games.ValraVex.WheelGameAdvanceResponseDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ValraVexController.WheelBonusSpin(acknowledgeGameEndingSpin, advanceWheel, claim, clear); 
		}
		, (transaction) =>
		{
			successCallback((transaction as 
					DorveRo.Network.Transaction<DorveRo.Network.Models.Games.ValraVex.WheelGameAdvanceResponseDTO>).Response);
		}
		, (transaction) => { failureCallback(); return false; }));
	}
	
	public void ValraVex_GameOverResponse(Action<DorveRo.Network.Models.Games.ValraVex.AckEndGameResponseDTO> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Games.ValraVexController.GameOverTransaction(); 
		}
		, (transaction) =>
		{
			successCallback((transaction as 
					DorveRo.Network.Transaction<DorveRo.Network.Models.Games.ValraVex.AckEndGameResponseDTO>).Response);
		}
		, (transaction) => { failureCallback(); return false; }));
	}

	/// <summary>
	/// The exact names 'Reelamigos' and 'SheerluckHound' route to their controllers' pick calls,
	/// and both replies are read as the same PickToClaimChipsResponseDTO. An unknown name logs and
	/// returns null from the factory.
	/// </summary>
	public void PickGameClaimToChips(string gameName, int chips, Action<EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel.PickGameClaimToChips> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() =>
		{
			switch (gameName)
			{
			case "Reelamigos": return Games.ReelAmigosController.PickBonusPick();
			case "SheerluckHound": return Games.SheerluckHoundController.PickBonusPick();

			default: Trace.TraceError("NO PICK GAME TO CLAIM FOR: " + gameName); return null;
			}
		}, transaction => 
		{
			successCallback(new EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel.PickGameClaimToChips(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Nero.PickToClaimChipsResponseDTO>) transaction).Response));
        }, _ => { failureCallback(); return false; }));
	}

    /// <summary>
    /// Free-spin counterpart of PickGameClaimToChips with the same two exact names; both replies
    /// are read as the shared FreeSpinPackageDTO type.
    /// </summary>
    public void PickGameClaimToFreeSpin(string gameName, Action<EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel.PickGameClaimToFreeSpins> successCallback, Action failureCallback, string gameID = "")
	{
			StartCoroutine(DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(() =>
		{
			switch (gameName)
			{
			case "Reelamigos":     return Games.ReelAmigosController.FreeSpinBonusPick();
			case "SheerluckHound": return Games.SheerluckHoundController.FreeSpinBonusPick();


			default: Trace.TraceError("NO PICK GAME TO CLAIM FOR: " + gameName); return null;
			}
		}, transaction => 
		{
			successCallback(new EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel.PickGameClaimToFreeSpins(((DorveRo.Network.Transaction<DorveRo.Network.Models.Games.Nero.FreeSpinPackageDTO>) transaction).Response));
        }, transaction =>
		{
			failureCallback();
			return false;
        }));
	}

	/// <summary>
	/// allowRecovery goes through to PerformRequest, as in the strip-state calls.
	/// </summary>
	public void Strip_GetCurrentJourneyInfo(Action<DorveRo.Network.Models.Challenges.JourneySummary> successCallback, Action failureCallback, bool allowRecovery = true)
	{
		StartCoroutine(DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(
			() =>
		{
			return Challenges.GetJourneyInfo();
		},
		(transaction) =>
		{
			successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.Challenges.JourneySummary>)transaction).Response);
		},
		(transaction) =>
			{
				failureCallback();
				return false;
			}, allowRecovery));
	}

	/// <summary>
	/// An empty strip name tells the overload below to use whichever journey is active.
	/// </summary>
	public void Strip_GetState(Action<DorveRo.Network.Models.Challenges.JourneyStateResponse> successCallback, Action failureCallback, bool allowRecovery = true)
	{
		Strip_GetState(successCallback, failureCallback, String.Empty, allowRecovery);
	}

	/// <summary>
	/// With the slots journey controller active, an empty stripToGet is replaced by the active
	/// journey and that journey is fetched. Otherwise the general strip is fetched and stripToGet
	/// is not read.
	/// </summary>
	public void Strip_GetState(Action<DorveRo.Network.Models.Challenges.JourneyStateResponse> successCallback, Action failureCallback, string stripToGet, bool allowRecovery = true)
	{
		StartCoroutine(DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(
			() =>
			{
				if (SlotsMetaControllers.GetInstance().SlotsJourneyController.isActive())
				{
					if(stripToGet == string.Empty)
					{
						// Assigning the parameter changes the variable the lambda captured. If
						// PerformRequest runs this factory again, the resolved name is reused
						// instead of asking the controller a second time.
						stripToGet = SlotsMetaControllers.GetInstance().SlotsJourneyController.getActiveJourney();
					}
					return Challenges.GetJourney(stripToGet);
				}
				else
				{
					return Challenges.GetStrip();
				}
			},
			(transaction) =>
			{
				successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.Challenges.JourneyStateResponse>)transaction).Response);
			},
			(transaction) =>
			{
				failureCallback();
				return false;
			}, allowRecovery));
	}

	/// <summary>
	/// Chooses the journey from MetaControllers, not SlotsMetaControllers. If the journey is active
	/// and the feature unlocked, it uses the current server journey, or the active journey when
	/// that is empty; if active but locked, the active journey; if inactive, an empty string. The
	/// server replies with journey and challenge progress together, and only the challenge part
	/// reaches the caller.
	/// </summary>
	public void Strip_ActivateChallenge(int newChallengeId, Action<DorveRo.Network.Models.Challenges.ChallengeProgress> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(
			() =>
			{
				if (MetaControllers.GetInstance().JourneyController.isActive())
				{
					if (MetaControllers.GetInstance().JourneyController.isFeatureUnlocked())
					{
						string temp = MetaControllers.GetInstance().JourneyController.getCurrentServerJourney();
						if(temp != string.Empty)
						{
							return Challenges.ActivateChallenge(newChallengeId, temp);
						}
						else
						{
							return Challenges.ActivateChallenge(newChallengeId, MetaControllers.GetInstance().JourneyController.getActiveJourney());
						}
					}
					return Challenges.ActivateChallenge(newChallengeId, MetaControllers.GetInstance().JourneyController.getActiveJourney());
				}
				else
				{
					return Challenges.ActivateChallenge(newChallengeId, String.Empty);
				}
			},
			(transaction) =>
			{
			successCallback(((DorveRo.Network.Transaction<DorveRo.Network.Models.Challenges.JourneyAndChallengeProgress>)transaction).Response.ChallengeProgress);
			},
			(transaction) =>
			{
				failureCallback();
				return false;
			}, true));
	}

	/// <summary>
	/// Wraps each friend model in the interface-implementing StripFriend type before calling back.
	/// The trailing PerformRequest flags (true, false) match those in
	/// Strip_GetStripFriendsByJourney.
	/// </summary>
	public void Strip_GetStripFriends(Action<IList<DorveRo.Network.IStripFriend>> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(
		() =>
		{
			return Friends.GetStripFriendsByJourney(SlotsMetaControllers.GetInstance().SlotsJourneyController.getCurrentServerJourney());
		},
			(transaction) =>
			{
				// Reads the body with GetResponse as a list of StripFriend models instead of
				// casting the transaction type.
				List<DorveRo.Network.IStripFriend> list = transaction.GetResponse<List<DorveRo.Network.Models.StripFriend>>().Select(x => (DorveRo.Network.IStripFriend)new DorveRo.MyVegas.Mobile.Network.Models.StripFriend(x)).ToList();
				successCallback(list);
			},
			(transaction) =>
			{
				Trace.TraceInformation("[Strip_GetStripFriends]: Server Call failed for getting Strip Friends", true);
				failureCallback();
				return false;
			}, true, false));

	}

	public void Strip_GetStripFriendsByJourney(string journey, Action<IList<DorveRo.Network.IStripFriend>> successCallback, Action failureCallback)
	{
		StartCoroutine(DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(
			() =>
			{
				return Friends.GetStripFriendsByJourney(journey);
			},
			(transaction) =>
			{
				List<DorveRo.Network.IStripFriend> list = transaction.GetResponse<List<DorveRo.Network.Models.StripFriend>>().Select(x => (DorveRo.Network.IStripFriend)new DorveRo.MyVegas.Mobile.Network.Models.StripFriend(x)).ToList();
				successCallback(list);
			},
			(transaction) =>
			{
				Trace.TraceInformation("[Strip_GetStripFriendsByJourney]: Server Call failed for getting Strip Friends", true);
				failureCallback();
				return false;
			}, true, false));

	}

	/// <summary>
	/// No callbacks: on success the jackpot data goes straight into the slots progressive
	/// controller with the flag true, and a failure only returns false.
	/// </summary>
	public void ProgressiveGetState()
	{
		StartCoroutine(DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.PerformRequest(() =>
		{
			return Progressives.GetProgressiveState();
		}, transaction =>
		{
			SlotsMetaControllers.GetInstance().SlotsProgressiveController.setProgressiveData(((DorveRo.Network.Transaction<DorveRo.Network.Models.JackpotInfo>)transaction).Response, true);
		},
		transaction => { return false; }, true, true));
	}
}
