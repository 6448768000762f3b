/*
 * Shows a UIPanel message box when a "MessageBox" or "MessageBoxCustom" message names this object,
 * and stores the caller's MonoBehaviour and method names. The accept and cancel buttons are wired
 * to this component, and each one calls the stored method on the caller by name before dismissing
 * the panel. The custom variant also replaces the text of _customMessageText.
 */
using UnityEngine;

public class MessageBoxListener : MonoBehaviour
{
	private UIPanel _thisPanel = null;
	
	public UIButton _buttonAccept = null;
	public UIButton _buttonCancel = null;
	
	public SpriteText _customMessageText = null;
	
	/// <summary>
	/// Caller and method names from the latest message; they are kept after dismissal and replaced
	/// by the next message.
	/// </summary>
	private MonoBehaviour 	_invoker = null;
	private string 			_methodAccept = null;
	private string 			_methodCancel = null;
	
	void Awake()
	{
		_thisPanel = GetComponent<UIPanel>();
		if(null == _thisPanel)
        {
            Debug.LogError ("Attached MessageBoxListener To Non-UIPanel Object (" + gameObject.name + ")");
        }
	}
	
	void OnEnable()
	{
		if(null != _buttonAccept)
		{
			// UIButton calls the method by this name on this script, so renaming OnButtonAccept or
			// OnButtonCancel breaks the buttons.
			_buttonAccept.scriptWithMethodToInvoke = this;
			_buttonAccept.methodToInvoke = "OnButtonAccept";
		}
		
		if(null != _buttonCancel)
		{
			_buttonCancel.scriptWithMethodToInvoke = this;
			_buttonCancel.methodToInvoke = "OnButtonCancel";
		}

		Messenger<string, MonoBehaviour, string, string>.AddListener(gameObject, "MessageBox", OnMessageBox);
		Messenger<string, MonoBehaviour, string, string, string>.AddListener(gameObject, "MessageBoxCustom", OnMessageBoxCustom);
	}
	
	void OnDisable()
	{
		Messenger<string, MonoBehaviour, string, string>.RemoveListener(gameObject, "MessageBox", OnMessageBox);
		Messenger<string, MonoBehaviour, string, string, string>.RemoveListener(gameObject, "MessageBoxCustom", OnMessageBoxCustom);
	}
	
	void OnMessageBoxCustom(ref string ID, ref MonoBehaviour Invoker, ref string MethodAccept, ref string MethodCancel, ref string CustomMessage)
	{
		// Only a message whose ID equals this object's name opens this box; all others are
		// ignored.
		if(ID != gameObject.name)
			return;
		
		if(null == _thisPanel)
		{
			Debug.LogWarning("Received Message For MessageBoxCustom (" + gameObject.name + ") But Can't Do Anything Without A Panel!");
			return;
		}

		if(null != _customMessageText && _customMessageText.Text != CustomMessage)
			_customMessageText.Text = CustomMessage;

		_invoker = Invoker;
		_methodAccept = MethodAccept;
		_methodCancel = MethodCancel;
		
		_thisPanel.BringIn();
	}
	
	void OnMessageBox(ref string ID, ref MonoBehaviour Invoker, ref string MethodAccept, ref string MethodCancel)
	{
		if(ID != gameObject.name)
			return;
		
		if(null == _thisPanel)
		{
			Debug.LogWarning("Received Message For MessageBox (" + gameObject.name + ") But Can't Do Anything Without A Panel!");
			return;
		}
		
		_invoker = Invoker;
		_methodAccept = MethodAccept;
		_methodCancel = MethodCancel;
		
		_thisPanel.BringIn();
	}
	
	void OnButtonAccept()
	{
		if(null == _thisPanel)
		{
			Debug.LogWarning("Received OnButtonAccept For MessageBox (" + gameObject.name + ") But Can't Do Anything Without A Panel!");
			return;
		}
		
		if(null != _invoker && !string.IsNullOrEmpty(_methodAccept))
			_invoker.Invoke(_methodAccept, 0.001f);
		
		_thisPanel.Dismiss();
	}
	
	void OnButtonCancel()
	{
		if(null == _thisPanel)
		{
			Debug.LogWarning("Received OnButtonCancel For MessageBox (" + gameObject.name + ") But Can't Do Anything Without A Panel!");
			return;
		}
		
		if(null != _invoker && !string.IsNullOrEmpty(_methodCancel))
			_invoker.Invoke(_methodCancel, 0.001f);
		
		_thisPanel.Dismiss();
	}
}
