namespace EvvaRel.Games.CaddyShaq
{
	/// <summary>
	/// Various animation states for the ball objects
	/// </summary>
	public enum BallAnimState
	{
		/// <summary>
		/// Entries with the 1000 suffix mirror BIG, MEDIUM and WORST as a separate set of ball
		/// states.
		/// </summary>
		NONE,
		BIG,
		MEDIUM,
		WORST,
		BIG1000,
		MEDIUM1000,
		WORST1000,
		PUTT,
		GOPHER,
		GOPHERRIGHT,
		INHOLE,
		IDLE,
		GOPHERDUNK
	}
	
	/// <summary>
	/// Animation states for the caddie character object
	/// </summary>
	public enum CharacterAnimState
	{
		NONE,
		ENTERCART,
		SWING,
		FREETHROW,
		EXITCART,
		CARTSTOP,
		CARTSTOPPUTT,
		PUTT,
		RUNNING,
		FREETHROWCELEBRATE,
		CARTRIDE,
		BUTTWIGGLE,
		CELEBRATE
	}
	
	/// <summary>
	/// Animation states for the ball state object
	/// </summary>
	public enum GoferAnimState
	{
		NONE,
		SWING,
		IDLE,
		SLAM
	}
	
	/// <summary>
	/// Three possible results of a shooting game after spin and item selection
	/// are finished
	/// </summary>
	public enum SwingResult
	{
		BEST,
		MEDIUM,
		WORST
	}
}
