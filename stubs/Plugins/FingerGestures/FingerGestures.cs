// Stand-in of the FingerGestures library: the host feeds finger 0 down, move and up at screen
// points; the library raises OnFingerDown, OnFingerMove and OnFingerUp, and on lifting a finger that
// stayed put it finds the object under it with a ray from the main camera and raises a tap on its
// TBTap, or a long press on its TBLongPress when it was held s_LongPressTime or more.
using UnityEngine;

public static class FingerGestures
{
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);

	public const float s_LongPressTime = 1.0f;
	public const float s_TapMoveTolerance = 5.0f;

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerMoveEventHandler OnFingerMove;
	public static event FingerUpEventHandler OnFingerUp;

	private static float s_DownTime;
	private static Vector2 s_DownPosition;
	private static bool s_HasMoved;

	public static void FingerDown(Vector2 Position)
	{
		s_DownTime = Time.time;
		s_DownPosition = Position;
		s_HasMoved = false;
		if (null != OnFingerDown)
		{
			OnFingerDown(0, Position);
		}
	}

	public static void FingerMove(Vector2 Position)
	{
		s_HasMoved |= (((Vector3)Position) - ((Vector3)s_DownPosition)).magnitude > s_TapMoveTolerance;
		if (null != OnFingerMove)
		{
			OnFingerMove(0, Position);
		}
	}

	public static void FingerUp(Vector2 Position)
	{
		float TimeHeldDown = Time.time - s_DownTime;
		if (null != OnFingerUp)
		{
			OnFingerUp(0, Position, TimeHeldDown);
		}
		RaycastHit HitInfo;
		if (!s_HasMoved && null != Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(Position), out HitInfo, float.PositiveInfinity, -1))
		{
			if (TimeHeldDown >= s_LongPressTime)
			{
				TBLongPress LongPress = HitInfo.collider.gameObject.GetComponent<TBLongPress>();
				if (null != LongPress)
				{
					LongPress.RaiseLongPress(0, Position);
				}
			}
			else
			{
				TBTap Tap = HitInfo.collider.gameObject.GetComponent<TBTap>();
				if (null != Tap)
				{
					Tap.RaiseTap(0, Position);
				}
			}
		}
	}
}
