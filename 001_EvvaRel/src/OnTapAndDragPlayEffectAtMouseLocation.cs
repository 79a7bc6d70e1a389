using UnityEngine;

/// <summary>
/// ON TAP AND DRAG PLAY EFFECT AT MOUSE LOCATION
/// - this script will play an effect at the mouse's click and drag location
/// </summary>
public class OnTapAndDragPlayEffectAtMouseLocation : MonoBehaviour
{
	public GameObject effectToPlay;                                        // effect to play on tap and hold

	/// <summary>
	/// Nothing shown here sets this, so Update does nothing unless another caller sets it.
	/// </summary>
	private bool mouseOver = false;
	private TrailRenderer tr;
	private float trailLengthHolder;
	private Vector3 origiLocation;

	// - - - Main Methods - - - //

	void Start()
	{
		// The starting position is cached here so a release can put the effect back where it
		// began; it must be read before anything moves it.
		origiLocation = effectToPlay.transform.position;
		effectToPlay.SetActive( false );
	}

	void Update()
	{
		if( mouseOver )
		{
			if( Input.GetMouseButtonDown( 0 ) )
			{
				// clears last trail
				tr = effectToPlay.GetComponent<TrailRenderer>();
				// The trail's time is zeroed on press so the old trail is not drawn from the rest
				// position to the new pointer position.
				if( tr != null )
				{
					trailLengthHolder = tr.time;
					tr.time = 0;
				}

				// plays out the new graphic effect and trail
				effectToPlay.transform.position = Camera.main.ScreenToWorldPoint( Input.mousePosition );
				effectToPlay.SetActive( true );
			}

			if( Input.GetMouseButton( 0 ) )
			{
				effectToPlay.transform.position = Camera.main.ScreenToWorldPoint( Input.mousePosition );
				effectToPlay.SetActive( true );
				// The trail length is only restored once the effect is already under the pointer,
				// so the trail starts fresh from there.
				if( tr != null )
					tr.time = trailLengthHolder;
			}
			if( Input.GetMouseButtonUp( 0 ) )
			{
				if( tr != null )
					tr.time = 0;
				effectToPlay.SetActive( false );
				effectToPlay.transform.position = origiLocation;
			}
		}
	}
}
