using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class hold the state of a single continuous user action
/// </summary>
public class Gesture : MonoBehaviour
{
	public LineRenderer m_LineRenderer;

	public GameObject m_BeginMarker;

	public BasicEffect m_BeginBasicEffect;

	public bool m_IncludePointsInsideAOE = false; //Controls whether or not gesture points inside the original AOE will be added to the gesture point path

	public Color m_LineRendererStartColor = Color.white;
	public Color m_LineRendererEndColor = Color.white;

	public int m_Alpha = Constants.s_MaxRGBA; //0 to 255
	public float m_Size = 1.0f;

	public float m_AutoEndTime = 1.0f;	//Determines the amount of time until the gesture automatically completes
	public float m_DyingTime = 1.0f;	//Determines the amount of time until the gesture becomes completely invisible

	private bool m_IsAlive = false;	//Flag used to control whether or not the Gesture is able to register input

	private GestureInputManager m_SourceGestureInputManager = null;

	private Vector3			m_BeginPoint = Vector3.zero;	                // The begin point of the gesture
	private List<Vector3>	m_PathPoints = new List<Vector3>();	          // The points along the gesture path

	private List<Vector3>	m_RenderedPathPoints = new List<Vector3>();	// The points along the path that are drawn

	private Timer m_AutoEndTimer = null;	//Used to control when a gesture automatically ends
	private Timer m_DyingTimer = null;		//Used to control the fade timing

	public void Awake()
	{
		//Controls the visibility
		ShowGameObject(m_BeginMarker, false);

		//Start the timers up
		m_AutoEndTime = Mathf.Max(m_AutoEndTime, Constants.s_SmallDelta);
		m_AutoEndTimer = new Timer(m_AutoEndTime, true);

		m_DyingTime = Mathf.Max(m_DyingTime, Constants.s_SmallDelta);
		m_DyingTimer = new Timer(m_DyingTime, true);

		//Assume the begin marker and the path all have a singular radius.

		m_Size = Mathf.Max(m_Size, 1.0f/5000.0f);
		if (null != m_BeginMarker)
		{
			m_BeginMarker.transform.localScale = new Vector3(m_Size, m_Size, m_Size);
		}

		if (null != m_LineRenderer)
		{
			m_LineRenderer.SetWidth(m_Size, 0.0f);
		}
	}

	public void Update()
	{
		//If the gesture is still active, advance the automatic timer
		if (m_AutoEndTimer.GetIsRunning())
		{
			m_AutoEndTimer.Update();
			if (m_AutoEndTimer.GetIsElapsed())
			{
				OnEnd();
			}
		}

		//If we're dying, update the state of the gesture cursors and the path. Also, Kill the gesture when we're done
		if (GetIsDying())
		{
			UpdateDying();

			//Kill when we're no longer considered dying
			if (!GetIsDying())
			{
				Die();
			}
		}
	}

	public void OnBegin(GestureInputManager SourceGestureInputManager, Vector3 BeginPosition)
	{
		// Make sure this gesture is ready for begin
		if (m_IsAlive)
		{
			Die();
		}

		// Remember where to send input relay to
		m_SourceGestureInputManager = SourceGestureInputManager;

		// Show the begin marker and move it to the begin position
		if (null != m_BeginMarker)
		{
			m_BeginMarker.transform.position = BeginPosition;

			ShowGameObject(m_BeginMarker, true);
			SetGameObjectColorAlpha(m_BeginMarker, m_Alpha);
		}

		// Show the line renderer
		SetLineRendererColorAlpha(m_Alpha);

		// Play any effects when beginning the gesture
		BasicEffect.PlayEffect(m_BeginMarker, m_BeginBasicEffect);

		// Add the start point
		m_BeginPoint = BeginPosition;

		//Start the auto timer!
		m_AutoEndTimer.Reset();

		//Set this so our gesture is un-ignorable!
		m_IsAlive = true;
	}

	public void OnMove(Vector3 ToPosition)
	{
		if (m_IsAlive && !GetIsDying())
		{
			// Add the end point
			AddPathPoint(ToPosition);
		}
	}

	public void OnEnd()
	{
		if (m_IsAlive && !GetIsDying())
		{
			if (null != m_SourceGestureInputManager)
			{
				m_SourceGestureInputManager.OnGestureEnd(this);
			}

			// Begin the dying process
			BeginDying();
		}
	}

	#region Gesture Utilities
	public Vector3 GetBeginPoint()
	{
		return m_BeginPoint;
	}

	public List<Vector3> GetPathPoints()
	{
		return m_PathPoints;
	}

	public float GetBeginRadius()
	{
		return m_Size * 0.5f;
	}

	private void SetRendererColor(Renderer TargetRenderer, Color TargetColor)
	{
		if (null != TargetRenderer)
		{
			TargetRenderer.material.color = TargetColor;
		}
	}

	private void SetRendererColorAlpha(Renderer TargetRenderer, int Alpha)
	{
		if (null != TargetRenderer && null != TargetRenderer.material)
		{
			Color FinalColor = TargetRenderer.material.color;
			FinalColor.a = Utilities.ColorRGBAToScalar(Alpha);
			SetRendererColor(TargetRenderer, FinalColor);
		}
	}

	private void SetGameObjectColorAlpha(GameObject TargetGameObject, int Alpha)
	{
		// Get all the child renderers
		if (null != TargetGameObject)
		{
			// Cache all the Renderers under this Unity GameObject (self and children)
			Renderer[] GameObjectRenderers = TargetGameObject.GetComponentsInChildren<Renderer>();

			// Set the alpha on all the Renderers
			foreach (Renderer Renderer in GameObjectRenderers)
			{
				SetRendererColorAlpha(Renderer, Alpha);
			}
		}
	}

	private void SetLineRendererColors(Color StartColor, Color EndColor)
	{
		m_LineRenderer.SetColors(StartColor, EndColor);
	}

	private void SetLineRendererColorAlpha(int Alpha)
	{
		if (null != m_LineRenderer)
		{
			Color FinalStartColor = m_LineRendererStartColor;
			FinalStartColor.a = Utilities.ColorRGBAToScalar(Alpha);

			Color FinalEndColor = m_LineRendererEndColor;
			FinalEndColor.a = Utilities.ColorRGBAToScalar(Alpha);

			SetLineRendererColors(FinalStartColor, FinalEndColor);
		}
	}

	private void ShowGameObject(GameObject TargetGameObject, bool DoShow)
	{
		if (null != TargetGameObject)
		{
			TargetGameObject.SetActiveRecursively(DoShow);
		}
	}

	private void AddPathPoint(Vector3 Position)
	{
		Vector3 RelativePos = (Position - m_BeginPoint);
		float BeginMarkerRadiusSquared = GetBeginRadius() * GetBeginRadius();

		// Check if we're outside the begin marker
		if (m_IncludePointsInsideAOE || RelativePos.sqrMagnitude > BeginMarkerRadiusSquared)
		{
			m_PathPoints.Add(Position);
		}

		m_RenderedPathPoints.Add(Position);
		if (null != m_LineRenderer)
		{
			m_LineRenderer.SetVertexCount(m_RenderedPathPoints.Count);
			for (int PointIndex = 0; PointIndex < m_RenderedPathPoints.Count; ++PointIndex)
			{
				m_LineRenderer.SetPosition(PointIndex, m_RenderedPathPoints[PointIndex]);
			}
		}
	}

	private void RemovePathPoints()
	{
		m_PathPoints.Clear();
		m_RenderedPathPoints.Clear();
		if (null != m_LineRenderer)
		{
			m_LineRenderer.SetVertexCount(0);
		}
	}

	private bool GetIsDying()
	{
		return m_DyingTimer.GetIsRunning();
	}

	private void UpdateDying()
	{
		m_DyingTimer.Update();

		// Update the opacity of the gesture parts
		int FinalAlpha = Mathf.RoundToInt(m_DyingTimer.GetRemainingRatio() * m_Alpha);

		SetGameObjectColorAlpha(m_BeginMarker, FinalAlpha);

		SetLineRendererColorAlpha(FinalAlpha);
	}

	private void BeginDying()
	{
		//This is done to prevent a potential race condition where,
		//as the dying timer is being reset, we may be trying to terminate
		//the gesture from the break condition of the dying timer
		m_AutoEndTimer.Elapse();
		m_DyingTimer.Reset();
	}

	private void Die()
	{
		// Elapse the timer to ensure things work out right
		m_DyingTimer.Elapse();

		ShowGameObject(m_BeginMarker, false);

		// Remove the path points
		RemovePathPoints();

		// We're not alive!
		m_IsAlive = false;
	}
	#endregion
}
