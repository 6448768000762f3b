/*
 * Records which finger made a tap and where, then reports it first to subscribers of OnTap and
 * then through the message field. tapMode says whether this component stands for a single or a
 * double tap.
 */
using UnityEngine;

/// <summary>
/// Tap gesture component
/// </summary>
[AddComponentMenu( "FingerGestures/Toolbox/Tap" )]
public class TBTap : TBComponent
{
	/// <summary>
	/// Tap gesture mode
	/// </summary>
	public enum TapMode
	{
		SingleTap,
		DoubleTap
	}

	/// <summary>
	/// Which tap gesture to recognize. Very important to set them accordingly or there will some overlap happening.
	/// Each tap component that are added to an object, must have a different TapMode, even the SingleTap components!
	/// </summary>
	public TapMode tapMode = TapMode.SingleTap;

	/// <summary>
	/// Optional message to send when this gesture is recognized
	/// </summary>
	public Message message = new Message( "OnTap" );

    /// <summary>
    /// Optional delegate to call when this gesture is recognized
    /// </summary>
    public event EventHandler<TBTap> OnTap = null;
	
	/// <summary>
	/// Triggers a tap event
	/// </summary>
	/// <param name="fingerIndex">Index of the finger that performed the gesture</param>
	/// <param name="fingerPos">Position of the finger at the moment the gesture occurred</param>
	/// <returns>true if the event was successfully raised</returns>
	public bool RaiseTap( int fingerIndex, Vector2 fingerPos )
	{
		// These are stored before notifying so that handlers reading FingerIndex and FingerPos see
		// this tap's values.
		FingerIndex = fingerIndex;
		FingerPos = fingerPos;
		
		// notify hook
		if( OnTap != null )
			OnTap( this );

		// send message
		Send( message );

		// Always true, because the method has no failure path.
		return true;
	}

}
