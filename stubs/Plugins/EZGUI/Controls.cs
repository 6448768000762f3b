// Stand-in of EZ GUI's controls (AutoSpriteControlBase, UIButton, UIStateToggleBtn, UIProgressBar):
// a tap on an enabled, shown button or toggle invokes its method on its script, as EZ GUI does;
// Tap is how the host's "tap" command presses one.
using UnityEngine;

public class AutoSpriteControlBase : SpriteBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	public bool persistent;
	[SerializeField] private bool m_ControlIsEnabled = true;

	public bool controlIsEnabled
	{
		get { return m_ControlIsEnabled; }
		set { m_ControlIsEnabled = value; }
	}

	public virtual void Tap()
	{
		if (controlIsEnabled && !IsHidden() && gameObject.active && null != scriptWithMethodToInvoke && !string.IsNullOrEmpty(methodToInvoke))
		{
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0.0f);
		}
	}
}

public class UIButton : AutoSpriteControlBase
{
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public int m_StateCount = 2;
	[SerializeField] private int m_State;

	public int StateNum
	{
		get { return m_State; }
	}

	public void SetToggleState(int State)
	{
		m_State = State;
	}

	public override void Tap()
	{
		if (controlIsEnabled && !IsHidden() && gameObject.active)
		{
			m_State = (m_State + 1) % m_StateCount;
		}
		base.Tap();
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	[SerializeField] private float m_Value;

	public float Value
	{
		get { return m_Value; }
		set { m_Value = value; }
	}
}
