// Stand-in of EZ GUI's panels (UIPanelBase, UIPanel, UIPanelManager, EZTransition): a panel that is
// brought in or dismissed finishes its transition s_TransitionTime later and then calls its
// temporary delegates once; a manager brings in its initialPanel at start, and brings in a panel
// by dismissing its current one.
using System.Collections.Generic;
using UnityEngine;

public class EZTransition
{
}

public class UIPanelBase : MonoBehaviour
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	public const float s_TransitionTime = 0.5f;

	private List<TransitionCompleteDelegate> m_TempDelegates = new List<TransitionCompleteDelegate>();
	private float m_TransitionRemaining;
	private bool m_IsTransitioning;
	private bool m_IsBringingIn;
	private bool m_IsShowing;

	/// Whether the panel is in, or coming in.
	public bool IsShowing
	{
		get { return m_IsShowing; }
	}

	public bool IsTransitioning
	{
		get { return m_IsTransitioning; }
	}

	public void AddTempTransitionDelegate(TransitionCompleteDelegate Delegate)
	{
		m_TempDelegates.Add(Delegate);
	}

	public virtual void BringIn()
	{
		StartTransition(true);
	}

	public virtual void Dismiss()
	{
		StartTransition(false);
	}

	private void StartTransition(bool BringingIn)
	{
		m_IsBringingIn = BringingIn;
		m_IsShowing |= BringingIn;
		m_IsTransitioning = true;
		m_TransitionRemaining = s_TransitionTime;
	}

	public void Update()
	{
		if (m_IsTransitioning)
		{
			m_TransitionRemaining -= Time.deltaTime;
			if (m_TransitionRemaining <= 0.0f)
			{
				m_IsTransitioning = false;
				m_IsShowing = m_IsBringingIn;
				List<TransitionCompleteDelegate> Delegates = m_TempDelegates;
				m_TempDelegates = new List<TransitionCompleteDelegate>();
				foreach (TransitionCompleteDelegate Looper in Delegates)
				{
					Looper(this, new EZTransition());
				}
			}
		}
	}
}

public class UIPanel : UIPanelBase
{
}

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION
	{
		Forwards,
		Backwards,
		Auto,
	}

	public UIPanelBase initialPanel;

	private UIPanelBase m_CurrentPanel;

	public UIPanelBase CurrentPanel
	{
		get { return m_CurrentPanel; }
	}

	public int TransitioningPanelCount
	{
		get
		{
			int Count = 0;
			foreach (UIPanelBase Panel in GetComponentsInChildren<UIPanelBase>())
			{
				if (Panel.IsTransitioning)
				{
					Count++;
				}
			}
			return Count;
		}
	}

	public void Start()
	{
		if (null != initialPanel)
		{
			BringIn(initialPanel, MENU_DIRECTION.Forwards);
		}
	}

	public void BringIn(UIPanelBase Panel, MENU_DIRECTION Direction)
	{
		if (null != m_CurrentPanel && m_CurrentPanel != Panel)
		{
			m_CurrentPanel.Dismiss();
		}
		m_CurrentPanel = Panel;
		Panel.BringIn();
	}
}
