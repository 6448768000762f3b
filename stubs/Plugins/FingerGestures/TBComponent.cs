// Stand-in of FingerGestures' toolbox base (TBComponent, Message): a gesture component records the
// finger and its position and sends its message to its own object.
using System;
using UnityEngine;

public class TBComponent : MonoBehaviour
{
	public delegate void EventHandler<T>(T sender) where T : TBComponent;

	[Serializable]
	public class Message
	{
		public bool enabled = true;
		public string methodName;

		public Message(string MethodName)
		{
			methodName = MethodName;
		}

		public Message()
		{
		}
	}

	private int m_FingerIndex = -1;
	private Vector2 m_FingerPos;

	public int FingerIndex
	{
		get { return m_FingerIndex; }
		protected set { m_FingerIndex = value; }
	}

	public Vector2 FingerPos
	{
		get { return m_FingerPos; }
		protected set { m_FingerPos = value; }
	}

	protected void Send(Message TheMessage)
	{
		if (TheMessage.enabled && !string.IsNullOrEmpty(TheMessage.methodName))
		{
			gameObject.SendMessage(TheMessage.methodName, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
