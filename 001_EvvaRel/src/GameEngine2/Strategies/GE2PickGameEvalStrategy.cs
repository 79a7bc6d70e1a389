using System.Linq;
using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Runs a pick game's loop for its view strategy (GE2PickMatchGameViewStrategy links it as its
	/// PickGameEvalStrategy): the pick the view stages is sent through the network strategy named by
	/// NetworkStrategy, its response is taken into the writable model (copied from the server's pick
	/// model, or built locally from the picks the game model already holds), then round and game
	/// completion are checked. A round or the game is complete once all its picks are made or all its
	/// collects are found. Each step ends by sending the stage's states a state event (CHANGE_STATE),
	/// which the pick states' transitions map to the next state.
	/// </summary>
	public class GE2PickGameEvalStrategy : AViewStrategy, IGE2PickGameEvalStrategy
	{
		/// <summary>
		/// The state events: a pick's response is evaluated; the next pick is awaited; a round is
		/// complete and the next one begins; the game's picks are complete; the server has answered
		/// the game complete request.
		/// </summary>
		public const string PickResponseEvent = "OnPickResponse";
		public const string AwaitPickEvent = "OnAwaitPick";
		public const string RoundCompleteEvent = "OnPickRoundComplete";
		public const string GameCompleteEvent = "OnPickGameComplete";
		public const string GameCompleteResponseEvent = "OnPickGameCompleteResponse";

		protected IGE2PickGameHelperGameModel gameModelHelper;
		protected IGE2PickGameHelperWritableModel writableModelHelper;
		protected string networkStrategy = string.Empty;
		protected bool synchronousMessaging = true;
		protected bool buildLocalGameState;
		protected string pickGameModelName = "GE2PickGameModelStrategy";

		/// <summary>
		/// The network strategy (GameEngine2.NetworkStrategies) that sends the pick and game complete
		/// requests.
		/// </summary>
		public string NetworkStrategy
		{
			get { return networkStrategy; }
			set { networkStrategy = value; }
		}

		/// <summary>
		/// True: a pick's response is evaluated once the server has answered. False: at once.
		/// </summary>
		public bool SynchronousMessaging
		{
			get { return synchronousMessaging; }
			set { synchronousMessaging = value; }
		}

		/// <summary>
		/// True: a pick is added to the writable model from the picks the game model holds. False: the
		/// writable model is copied from the game model the server's response updated.
		/// </summary>
		public bool BuildLocalGameState
		{
			get { return buildLocalGameState; }
			set { buildLocalGameState = value; }
		}

		/// <summary>
		/// The pick model strategy the game model helper reads (GE2PickMatchGameModelStrategy for a
		/// pick match game).
		/// </summary>
		public string PickGameModelName
		{
			get { return pickGameModelName; }
			set { pickGameModelName = value; }
		}

		public void Init()
		{
			gameModelHelper = new GE2PickGameHelperGameModel(PickGameModelName);
			writableModelHelper = new GE2PickGameHelperWritableModel();
			SetNetworkStrategy(NetworkStrategy);
		}

		public void ResetEvaluator()
		{
			writableModelHelper.ClearModel();
		}

		/// <summary>
		/// Copies the game's and every round's counters and pick history from the game model.
		/// </summary>
		public void InitFromGameModel()
		{
			IGE2PickGameHelperGameModel model = gameModelHelper;
			IGE2PickGameHelperWritableModel writable = writableModelHelper;
			writable.SetPickGameInfo(model.GetPickGameInfo());
			PickRoundInfo[] rounds = model.GetPickRounds();
			writable.SetPickRounds(ref rounds);
			writable.SetTotalRounds(model.GetTotalRounds());
			writable.SetCurrentRound(model.GetCurrentRound());
			writable.SetTotalPicksComplete(model.GetTotalPicksComplete());
			writable.SetMaxPicks(model.GetMaxPicks());
			writable.SetGamePicksRemaining(model.GetMaxPicks() - model.GetTotalPicksComplete());
			writable.SetCollectsComplete(model.GetCollectsComplete());
			writable.SetCollectsRemaining(model.GetMaxCollects() - model.GetCollectsComplete());
			for (int round = 0; round < model.GetTotalRounds(); round++)
			{
				writable.SetPicksComplete(round, model.GetPicksComplete(round));
				writable.SetMaxPicks(round, model.GetMaxPicks(round));
				writable.SetCollectsComplete(round, model.GetCollectsComplete(round));
				writable.SetCollectsRemaining(round, model.GetMaxCollects(round) - model.GetCollectsComplete(round));
				PickIndexPair[] history = model.GetPickHistory(round) ?? new PickIndexPair[0];
				writable.SetPickHistory(round, ref history);
			}
			int currentRound = model.GetCurrentRound();
			writable.SetRoundPicksRemaining(model.GetMaxPicks(currentRound) - model.GetPicksComplete(currentRound));
			writable.SetLastPick(model.GetLastHistoryPick(currentRound));
		}

		/// <summary>
		/// After a pick: awaits the next pick while the round goes on; when the round is complete,
		/// ends the game if it was the last round (or the game's picks are complete), else begins the
		/// next round.
		/// </summary>
		public void EvaluatePickGameState()
		{
			if (!EvaluateRoundPicksComplete())
			{
				SendStateEvent(AwaitPickEvent);
			}
			else if (EvaluateRoundsComplete() || EvaluateGamePicksComplete())
			{
				SendStateEvent(GameCompleteEvent);
			}
			else
			{
				EvaluateAdvanceRound();
				SendStateEvent(RoundCompleteEvent);
			}
		}

		public bool EvaluateGamePicksComplete()
		{
			IGE2PickGameHelperWritableModel writable = writableModelHelper;
			return IsComplete(writable.GetTotalPicksComplete(), writable.GetMaxPicks(), writable.GetCollectsComplete(), writable.GetMaxCollects());
		}

		public bool EvaluateRoundPicksComplete()
		{
			IGE2PickGameHelperWritableModel writable = writableModelHelper;
			int round = writable.GetCurrentRound();
			return IsComplete(writable.GetPicksComplete(round), writable.GetMaxPicks(round), writable.GetCollectsComplete(round), writable.GetMaxCollects(round));
		}

		/// <summary>
		/// A counter without a maximum (0) never completes.
		/// </summary>
		protected static bool IsComplete(int picksComplete, int maxPicks, int collectsComplete, int maxCollects)
		{
			return (maxPicks > 0 && picksComplete >= maxPicks) || (maxCollects > 0 && collectsComplete >= maxCollects);
		}

		/// <summary>
		/// The rounds are complete once the last round's picks are.
		/// </summary>
		public bool EvaluateRoundsComplete()
		{
			return writableModelHelper.GetCurrentRound() >= writableModelHelper.GetTotalRounds() - 1 && EvaluateRoundPicksComplete();
		}

		/// <summary>
		/// Moves to the next round when the current one is complete and is not the last.
		/// </summary>
		public void EvaluateAdvanceRound()
		{
			if (EvaluateRoundPicksComplete() && !EvaluateRoundsComplete())
			{
				int nextRound = writableModelHelper.GetCurrentRound() + 1;
				writableModelHelper.SetCurrentRound(nextRound);
				writableModelHelper.SetRoundPicksRemaining(writableModelHelper.GetMaxPicks(nextRound) - writableModelHelper.GetPicksComplete(nextRound));
			}
		}

		/// <summary>
		/// Marks a game whose picks are complete as complete and sends the game complete request.
		/// </summary>
		public void EvaluateGameComplete()
		{
			if (!EvaluateRoundsComplete() && !EvaluateGamePicksComplete())
			{
				System.Diagnostics.Trace.TraceError("GE2PickGameEvalStrategy.EvaluateGameComplete: the game's picks are not complete");
				return;
			}
			PickGameInfo pickGameInfo = writableModelHelper.GetPickGameInfo();
			if (pickGameInfo != null)
			{
				pickGameInfo.GameComplete = true;
				writableModelHelper.SetPickGameInfo(pickGameInfo);
			}
			StartCoroutine(NetworkController.GetInstance().processRequest(NetworkStrategy, "SendGameCompleteRequest", null, transaction => EvaluateGameCompleteResponse(), null));
		}

		/// <summary>
		/// The game's payout becomes the total payout the win strategies show.
		/// </summary>
		public void EvaluateGameCompleteResponse()
		{
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<long>("TotalPayout", gameModelHelper.GetTotalPayout());
			SendStateEvent(GameCompleteResponseEvent);
		}

		/// <summary>
		/// Takes the display position the view staged as the round's next pick, unless a pick is
		/// still waiting for its response, the round is complete or that position is already picked.
		/// </summary>
		public void ProcessPickSymbolSelected()
		{
			IGE2PickGameHelperWritableModel writable = writableModelHelper;
			int round = writable.GetCurrentRound();
			int displayPosition = writable.GetPickRequestDisplayPosition();
			PickIndexPair[] history = writable.GetPickHistory(round) ?? new PickIndexPair[0];
			if (writable.GetPickRequest() != null || EvaluateRoundPicksComplete() || history.Any(pick => pick.DisplayPosition == displayPosition))
			{
				return;
			}
			writable.SetPickRequest(new PickIndexPair { PickIndex = gameModelHelper.GetPickIndex(round, writable.GetPicksComplete(round)), DisplayPosition = displayPosition });
			SendPickSymbolRequest();
			if (!SynchronousMessaging)
			{
				EvaluatePickResponse();
			}
		}

		/// <summary>
		/// A refused pick is dropped, so another can be made.
		/// </summary>
		public void SendPickSymbolRequest()
		{
			StartCoroutine(NetworkController.GetInstance().processRequest(NetworkStrategy, "SendPickRequest", null,
				transaction =>
				{
					if (SynchronousMessaging)
					{
						EvaluatePickResponse();
					}
				},
				() => writableModelHelper.SetPickRequest(null)));
		}

		public void EvaluatePickResponse()
		{
			if (BuildLocalGameState)
			{
				AddPick(writableModelHelper.GetPickRequest());
			}
			else
			{
				InitFromGameModel();
			}
			writableModelHelper.SetPickRequest(null);
			SendStateEvent(PickResponseEvent);
		}

		/// <summary>
		/// Adds the pick to the round's history and counters; a pick holding a collect award counts
		/// as a collect found.
		/// </summary>
		protected void AddPick(PickIndexPair pick)
		{
			IGE2PickGameHelperWritableModel writable = writableModelHelper;
			int round = writable.GetCurrentRound();
			PickIndexPair[] history = (writable.GetPickHistory(round) ?? new PickIndexPair[0]).Concat(new[] { pick }).ToArray();
			writable.SetPickHistory(round, ref history);
			writable.SetPicksComplete(round, writable.GetPicksComplete(round) + 1);
			writable.SetTotalPicksComplete(writable.GetTotalPicksComplete() + 1);
			writable.SetRoundPicksRemaining(writable.GetRoundPicksRemaining() - 1);
			writable.SetGamePicksRemaining(writable.GetGamePicksRemaining() - 1);
			PickDefinition pickDefinition = gameModelHelper.GetPickDefinition(round, pick.PickIndex.Value);
			if (pickDefinition != null && pickDefinition.PickValues != null && pickDefinition.PickValues.Any(value => value.AwardType == PickAwardType.Collect))
			{
				int maxCollects = writable.GetMaxCollects(round);
				writable.SetCollectsComplete(round, writable.GetCollectsComplete(round) + 1);
				writable.SetCollectsRemaining(round, maxCollects - writable.GetCollectsComplete(round));
				int maxGameCollects = writable.GetMaxCollects();
				writable.SetCollectsComplete(writable.GetCollectsComplete() + 1);
				writable.SetCollectsRemaining(maxGameCollects - writable.GetCollectsComplete());
			}
			writable.SetLastPick(pick);
		}

		public IGE2PickGameHelperGameModel GetGameModelHelper()
		{
			return gameModelHelper;
		}

		public IGE2PickGameHelperWritableModel GetWritableModelHelper()
		{
			return writableModelHelper;
		}

		public void SetSynchronousMessaging(bool synchronousMessaging)
		{
			SynchronousMessaging = synchronousMessaging;
		}

		public void SetBuildLocalGameState(bool buildLocalGameState)
		{
			BuildLocalGameState = buildLocalGameState;
		}

		public void SetNetworkStrategy(string networkStrategy)
		{
			NetworkStrategy = networkStrategy;
			if (!string.IsNullOrEmpty(networkStrategy))
			{
				NetworkController.GetInstance().addNetworkStrategy(networkStrategy);
			}
		}

		protected void SendStateEvent(string stateEvent)
		{
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_STATE, stateEvent);
		}
	}
}
