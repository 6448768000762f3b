/*
 * Declares the callback delegates that message listeners use and a static class of shared numeric
 * constants. Every delegate argument is passed by ref, so a listener can write a result back to
 * the caller. The constants cover float comparison, angles, colour channel limits and distances
 * used across the game.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////
// Delegates
////////////////////////////////////////////////////////////////////////

public delegate void Callback();
/// <summary>
/// The ref parameters let a listener answer a broadcast, as the GetHitPoints and GetPatientData
/// requests rely on.
/// </summary>
public delegate void Callback< Type1 >( ref Type1 Argument1 );
public delegate void Callback< Type1, Type2 >( ref Type1 Argument1, ref Type2 Argument2 );
public delegate void Callback< Type1, Type2, Type3 >( ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3 );
public delegate void Callback< Type1, Type2, Type3, Type4 >( ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4 );
public delegate void Callback< Type1, Type2, Type3, Type4, Type5 >( ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5 );

/// <summary>
/// Stores the constants to be used across the application.
/// </summary>
public static class Constants
{
	/// <summary>
	/// The most times a loop that picks at random goes round before it gives up.
	/// </summary>
	public const int s_SafetyLoopCount      = 32;
	
	////////////////////////////////////////////////////////////////////////
	// Constant Values
	////////////////////////////////////////////////////////////////////////
	
	// NOTE:  To be used in comparing float values that are expected to match / or perhaps not ( like the sqrt( 2 ) values )
	public const float s_SmallDelta			= 0.0001f;
	/// <summary>
	/// This is log base 10 of 2, not the natural logarithm.
	/// </summary>
	public const float s_Log2				= 0.3010299956639812f;	// Log( 2 )
	
	public const float s_HalfPi             = 1.57079637050628662109375f;	// (PI / 2)
	public const float s_TwoPi              = 6.283185482025146484375f;		// PI * 2
	
	////////////////////////////////////////////////////////////////////////
	// Game World Constants
	////////////////////////////////////////////////////////////////////////

    public const float  s_DegreesInCircle               = 360;
    /// <summary>
    /// Half and quarter of s_DegreesInCircle, as literal values.
    /// </summary>
    public const float  s_HalfDegreesInCircle           = 180;
    public const float  s_QuarterDegreesInCircle        = 90;
	
    /// <summary>
    /// Limits of an 8-bit colour channel, 0 to 255 inclusive.
    /// </summary>
    public const int    s_MinRGBA               = 0;
    public const int    s_MaxRGBA               = 255;
    
    /// <summary>
    /// The squared distance from the main camera within which an effect plays for a perspective camera.
    /// </summary>
    public const int    s_CullDistance          = 100000;
}
