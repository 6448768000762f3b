/*
 * Records which finger made a long press and where, then reports it to subscribers of OnLongPress
 * and through the message field.
 */
using UnityEngine;

/// <summary>
/// Long press gesture component
/// </summary>
[AddComponentMenu( "FingerGestures/Toolbox/LongPress" )]
public class TBLongPress : TBComponent
{
	/// <summary>
	/// Optional message to send when this gesture is recognized
	/// </summary>
	public Message message = new Message( "OnLongPress" );

    /// <summary>
    /// Optional delegate to call when this gesture is recognized
    /// </summary>
    public event EventHandler<TBLongPress> OnLongPress = null;
	
	/// <summary>
	/// Triggers a long press event
	/// </summary>
	/// <param name="fingerIndex">Index of the finger that performed the gesture</param>
	/// <param name="fingerPos">Position of the finger at the moment the gesture occurred</param>
	/// <returns>true if the event was successfully raised</returns>
	public bool RaiseLongPress( int fingerIndex, Vector2 fingerPos )
	{
		// These are set before any notification so that handlers reading FingerIndex and FingerPos
		// get this gesture's finger and position.
		FingerIndex = fingerIndex;
		FingerPos = fingerPos;
		
		// notify hook
		if( OnLongPress != null )
			OnLongPress( this );

		// send message
		Send( message );

		// Always true, because the method has no failure path.
		return true;
	}

}
