using System;
using DorveRo.MyVegas.Mobile.Slots.Meta.Progressive;
using DorveRo.Network;
using DorveRo.Network.Models;

/// <summary>
/// Gets instances of all the controllers required for slots
/// Can be used by front end and secondary games 
/// Provides access to all controllers, which remain alive between Slots / Secondaries / Bonuses
/// </summary>
public class SlotsMetaControllers : MetaControllers
{

  public SlotsQuestController SlotsQuestController { get; private set; }
  public SlotsJourneyController SlotsJourneyController { get; protected set; }
  public SlotsProgressiveController SlotsProgressiveController { get; protected set; }
  public SlotsTreasureHuntController SlotsTreasureHuntController { get; protected set; }
  private VIPController _vipController;
  private AdventureQuestController _adventureController;
  private AdventureStartupDTO _adventureStartupinfo;
  private bool _vipIsEnabled;
  private DateTime? _serverTime;

  /// <summary>
  /// Injection sets this only once, and later values are ignored. Init reads VIPIsEnabled at that
  /// moment, so the enabled flag must be set before injection. Server time is passed on only if it
  /// is already known.
  /// </summary>
  [Ninject.Inject]
  public VIPController VIP
  {
    get
    {
      return _vipController;
    }
    set
    {
      // Because a value is ignored while one is held, DisposeVIPController clears the field
      // directly rather than assigning null here.
      if (_vipController == null)
      {
        _vipController = value;
        _vipController.Init(VIPIsEnabled, false);
        if ( _serverTime != null)
        {
          _vipController.SetServerTime((DateTime) _serverTime);
        }
      }
    }
  }

  [Ninject.Inject]
  public AdventureQuestController AdventureController
  {
    get
    {
      return _adventureController;
    }
    set
    {
      // Startup info set earlier is handed over once and then cleared. Server time is passed on
      // only in that same branch.
      if (_adventureController == null)
      {
        _adventureController = value;
        if (_adventureStartupinfo != null && !_adventureController.HasInitialized)
        {
          _adventureController.StartAdventureTime(_adventureStartupinfo);
          _adventureStartupinfo = null;
          if (_serverTime != null)
          {
            _adventureController.SetServerTime((DateTime) _serverTime);
          }
        }
      }
    }
  }

  public AdventureStartupDTO AdventureStartUp
  {
    get
    {
      return _adventureStartupinfo;
    }
    // The first startup value wins, and later ones are ignored until the controller consumes and
    // clears it.
    set
    {
      if (_adventureStartupinfo == null)
      {
        _adventureStartupinfo = value;
      }
    }
  }

  public bool VIPIsEnabled
  {
    get
    {
      return _vipIsEnabled;
    }
    set
    {
        _vipIsEnabled = value;
    }
  }

  public DateTime? ServerTime
  {
    get
    {
      return _serverTime;
    }
    // Only the first server time is kept, and later values are ignored.
    set
    {
      if (_serverTime == null)
      {
        _serverTime = value;
      }
    }
  }

  public static SlotsMetaControllers GetInstance()
  {
    return Manager.GetInstance<SlotsMetaControllers, MetaControllers>( ref instance );
  }

  public void DisposeVIPController()
  {
    //For cases where testing requires user switch.  Need to be able to reinstantiate controller with ninject app loading.
    _vipController = null;
  }

  void Start()
  {
    SlotsQuestController = SlotsQuestController.CreateSlotsQuestController( QuestManager.GetInstance().gameObject, QuestManager.GetInstance() );
    QuestController = SlotsQuestController;

    SlotsJourneyController = SlotsJourneyController.CreateSlotsJourneyController( JourneyManager.GetInstance().gameObject, JourneyManager.GetInstance() );
    JourneyController = SlotsJourneyController;

    SlotsProgressiveController = SlotsProgressiveController.CreateSlotsProgressiveController( gameObject );
    ProgressiveController = SlotsProgressiveController;

    SlotsTreasureHuntController = SlotsTreasureHuntController.CreateSlotsTreasureHuntController( TreasureHuntManager.GetInstance() );
    TreasureHuntController = SlotsTreasureHuntController;
  }
}
