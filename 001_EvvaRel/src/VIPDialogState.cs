/*
 * State objects that model which VIP dialog is showing, each holding its target as an int cast
 * from VIPDialogTargets, with GoToState returning the state object to use from then on.
 * NoDialogState opens STATUS, LEVEL_UP, MAINTAIN or MILESTONE. StatusDialogState moves on to HELP
 * or BENEFITS. The help, benefits, level-up, maintain and milestone states can only go back to
 * STATUS. Any target a state does not list sends it to CLOSED, and each newly built state starts
 * with its previous and next targets unset, so its getters return fixed defaults.
 */
using DorveRo;

// State Object
public class BenefitsDialogState : VIPDialogState
{
		
	// Overloaded Constructor
	public BenefitsDialogState( VIPDialogState state ) : this ( state.State ) { }

	// Constructor
	public BenefitsDialogState( int newState )
	{
		// Previous and next start as null, so GetPreviousState and GetNextState return this
		// class's defaults until SetPreviousState or SetNextState is called; the copy constructor
		// carries only State, never these two.
		State = newState;
		PreviousState = null;
		NextState = null;
	}
	
	public override void SetPreviousState( int state ) { PreviousState = state; }
		
	public override void SetNextState( int state ) { NextState = state; }
		
	public override int GetClosedState() { return ( int )VIPDialogTargets.CLOSED; }
		
	/// <summary>
	/// With nothing set, both directions lead back to STATUS, the only target GoToState accepts
	/// here.
	/// </summary>
	public override int GetPreviousState() { return ( PreviousState != null ) ? PreviousState.Value : ( int )VIPDialogTargets.STATUS; }
		
	public override	int GetNextState() { return ( NextState != null ) ? NextState.Value : ( int )VIPDialogTargets.STATUS; }
		
		
		
	// Supported State changes : Back to Status
	public override VIPDialogState GoToState( int state )
	{
		// The cast accepts any int without checking, so a value outside VIPDialogTargets reaches
		// the default branch.
		VIPDialogTargets theState = ( VIPDialogTargets )state;
			
		switch( theState )
		{
			// State is assigned before the new object is built because the copy constructor reads
			// this.State; for example, GoToState(STATUS) leaves both this object and the returned
			// StatusDialogState holding STATUS.
			case VIPDialogTargets.STATUS : State = state; return new StatusDialogState( this );
			// Every other target, CLOSED included, marks this object CLOSED and returns a
			// NoDialogState whose State is CLOSED.
			default : State = ( int )VIPDialogTargets.CLOSED; return new NoDialogState( this );
		}
	}
}

// State Object
public class HelpDialogState : VIPDialogState
{
	// Overloaded Constructor
	public HelpDialogState( VIPDialogState state ) : this ( state.State ) { }
		
	// Constructor
	public HelpDialogState( int newState )
	{
		State = newState;
		PreviousState = null;
		NextState = null;
	}
		
	public override void SetPreviousState( int state ) { PreviousState = state; }
		
	public override void SetNextState( int state ) { NextState = state; }
		
	public override int GetClosedState() { return ( int )VIPDialogTargets.CLOSED; }
		
	public override int GetPreviousState() { return ( PreviousState != null ) ? PreviousState.Value : ( int )VIPDialogTargets.STATUS; }
		
	public override	int GetNextState() { return ( NextState != null ) ? NextState.Value : ( int )VIPDialogTargets.STATUS; }
		
		
		
	// Supported State changes : Back to Status
	public override VIPDialogState GoToState( int state )
	{
		// Help only returns to STATUS; reaching HELP again has to go through a StatusDialogState.
		VIPDialogTargets theState = ( VIPDialogTargets )state;
			
		switch( theState )
		{
			case VIPDialogTargets.STATUS : State = state; return new StatusDialogState( this );
			default : State = ( int )VIPDialogTargets.CLOSED; return new NoDialogState( this );
		}
	}
}
	
// State Object
public class LevelUpDialogState : VIPDialogState
{
		
	// Overloaded Constructor
	public LevelUpDialogState( VIPDialogState state ) : this ( state.State ) { }
		
	// Constructor
	public LevelUpDialogState( int newState )
	{
		State = newState;
		PreviousState = null;
		NextState = null;
	}
	
	public override void SetPreviousState( int state ) { PreviousState = state; }
		
	public override void SetNextState( int state ) { NextState = state; }
		
	public override int GetClosedState() { return ( int )VIPDialogTargets.CLOSED; }
		
	public override int GetPreviousState() { return ( PreviousState != null ) ? PreviousState.Value : ( int )VIPDialogTargets.STATUS; }
		
	public override	int GetNextState() { return ( NextState != null ) ? NextState.Value : ( int )VIPDialogTargets.STATUS; }
		
		
		
	// Supported State changes : Back to Status
	public override VIPDialogState GoToState( int state )
	{
		VIPDialogTargets theState = ( VIPDialogTargets )state;
			
		switch( theState )
		{
			// Same rule as the other leaf states: only STATUS is accepted, and everything else
			// closes.
			case VIPDialogTargets.STATUS : State = state; return new StatusDialogState( this );
			default : State = ( int )VIPDialogTargets.CLOSED; return new NoDialogState( this );
		}
	}
}
	
// State Object
public class MaintainDialogState : VIPDialogState
{
		
	// Overloaded Constructor
	public MaintainDialogState( VIPDialogState state ) : this ( state.State ) { }
		
	// Constructor
	public MaintainDialogState( int newState )
	{
		State = newState;
		PreviousState = null;
		NextState = null;
	}
	
	public override void SetPreviousState( int state ) { PreviousState = state; }
		
	public override void SetNextState( int state ) { NextState = state; }
		
	public override int GetClosedState() { return ( int )VIPDialogTargets.CLOSED; }
		
	public override int GetPreviousState() { return ( PreviousState != null ) ? PreviousState.Value : ( int )VIPDialogTargets.STATUS; }
		
	public override	int GetNextState() { return ( NextState != null ) ? NextState.Value : ( int )VIPDialogTargets.STATUS; }
		
		
		
	// Supported State changes : Back to Status
	public override VIPDialogState GoToState( int state )
	{
		VIPDialogTargets theState = ( VIPDialogTargets )state;
			
		switch( theState )
		{
			case VIPDialogTargets.STATUS : State = state; return new StatusDialogState( this );
			default : State = ( int )VIPDialogTargets.CLOSED; return new NoDialogState( this );
		}
	}
}
	
// State Object
public class MilestoneDialogState : VIPDialogState
{
	// Overloaded Constructor
	public MilestoneDialogState( VIPDialogState state ) : this ( state.State ) { }
		
	// Constructor
	public MilestoneDialogState( int newState )
	{
		State = newState;
		PreviousState = null;
		NextState = null;
	}
		
	public override void SetPreviousState( int state ) { PreviousState = state; }
		
	public override void SetNextState( int state ) { NextState = state; }
		
	public override int GetClosedState() { return ( int )VIPDialogTargets.CLOSED; }
		
	public override int GetPreviousState() { return ( PreviousState != null ) ? PreviousState.Value : ( int )VIPDialogTargets.STATUS; }
		
	public override	int GetNextState() { return ( NextState != null ) ? NextState.Value : ( int )VIPDialogTargets.STATUS; }
		
		
		
	// Supported State changes : Back to Status
	public override VIPDialogState GoToState( int state )
	{
		VIPDialogTargets theState = ( VIPDialogTargets )state;
			
		switch( theState )
		{
			// From a milestone dialog the only way forward is back to STATUS; any other target
			// ends in a closed NoDialogState.
			case VIPDialogTargets.STATUS : State = state; return new StatusDialogState( this );
			default : State = ( int )VIPDialogTargets.CLOSED; return new NoDialogState( this );
		}
	}
}
	
// State Object
public class NoDialogState : VIPDialogState
{
		
	// Overloaded Constructor
	public NoDialogState( VIPDialogState state ) : this ( state.State ) { }
		
	// Constructor
	public NoDialogState( int newState )
	{
		State = newState;
		PreviousState = null;
		NextState = null;
	}
	
	public override void SetPreviousState( int state ) { PreviousState = state; }
		
	public override void SetNextState( int state ) { NextState = state; }
		
	public override int GetClosedState() { return ( int )VIPDialogTargets.CLOSED; }
		
	/// <summary>
	/// Unlike the other states, an unset previous target falls back to CLOSED here, while an unset
	/// next target falls back to STATUS.
	/// </summary>
	public override int GetPreviousState() { return ( PreviousState != null ) ? PreviousState.Value : ( int )VIPDialogTargets.CLOSED; }
		
	public override	int GetNextState() { return ( NextState != null ) ? NextState.Value : ( int )VIPDialogTargets.STATUS; }
		
		
		
	// Supported State changes : Status / Level Up / Maintain / Milestone
	public override VIPDialogState GoToState( int state )
	{
		VIPDialogTargets theState = ( VIPDialogTargets )state;
			
		switch( theState )
		{
			// These are the four targets that may open from the closed state; each new state
			// object starts with State equal to the requested target.
			case VIPDialogTargets.STATUS : State = state; return new StatusDialogState( this );
			case VIPDialogTargets.LEVEL_UP : State = state; return new LevelUpDialogState( this );
			case VIPDialogTargets.MAINTAIN : State = state; return new MaintainDialogState( this );
			case VIPDialogTargets.MILESTONE : State = state; return new MilestoneDialogState( this );
			
			case VIPDialogTargets.CLOSED :
			// CLOSED and unknown targets keep this same object instead of allocating a new one, so
			// closing again returns the same instance with State still CLOSED.
			default : State = ( int )VIPDialogTargets.CLOSED; return this;
		}
	}
}
	
// State Object
public class StatusDialogState : VIPDialogState
{
		
	// Overloaded Constructor
	public StatusDialogState( VIPDialogState state ) : this ( state.State ) { }
			
	// Constructor
	public StatusDialogState( int newState )
	{
		State = newState;
		PreviousState = null;
		NextState = null;
	}
	
	public override void SetPreviousState( int state ) { PreviousState = state; }
		
	public override void SetNextState( int state ) { NextState = state; }
		
	public override int GetClosedState() { return ( int )VIPDialogTargets.CLOSED; }
		
	/// <summary>
	/// With nothing set, the status dialog's previous target is BENEFITS and its next is HELP,
	/// matching the two targets GoToState accepts below.
	/// </summary>
	public override int GetPreviousState() { return ( PreviousState != null ) ? PreviousState.Value : ( int )VIPDialogTargets.BENEFITS; }
		
	public override	int GetNextState() { return ( NextState != null ) ? NextState.Value : ( int )VIPDialogTargets.HELP; }

	
	
	// Supported State changes : Help / Benefits
	public override VIPDialogState GoToState( int state )
	{
		VIPDialogTargets theState = ( VIPDialogTargets )state;
			
		switch( theState )
		{
			case VIPDialogTargets.HELP : State = state; return new HelpDialogState( this );
			case VIPDialogTargets.BENEFITS : State = state; return new BenefitsDialogState( this );
			// STATUS itself is not listed, so GoToState(STATUS) from this state closes the dialog
			// rather than staying on STATUS.
			default : State = ( int )VIPDialogTargets.CLOSED; return new NoDialogState( this );
		}
	}
}
	
// Base State Object
public abstract class VIPDialogState
{
	// Private states that are only set local to this class
	private int _state;				// the state that the system currently knows is active
	/// <summary>
	/// Nullable so that "not set" is distinct from every target value; each subclass picks its own
	/// fallback when it is null.
	/// </summary>
	private int? _previousState;		// the state that the current state should return to. NULL is fine
	private int? _nextState; 			// the next state from the system. NULL is fine
		
	// Getters/Setters
	public int State { get { return _state; } set { _state = value; } }
	/// <summary>
	/// Protected so only subclasses write these directly; outside code goes through the Set and Get
	/// methods.
	/// </summary>
	protected int? PreviousState { get { return _previousState; } set { _previousState = value; } }
	protected int? NextState { get { return _nextState; } set { _nextState = value; } }
		
		
		
	// Abstract method definitions so that the children can fill them out
	public abstract void SetPreviousState( int state );
	public abstract void SetNextState( int state );
		
	public abstract int GetClosedState();
	public abstract int GetPreviousState();
	public abstract int GetNextState();
		
	/// <summary>
	/// Returns the state object to use next, which may be a new instance or this one, and also
	/// overwrites this object's State with the target or CLOSED.
	/// </summary>
	public abstract VIPDialogState GoToState( int state );
}
