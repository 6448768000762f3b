// Stand-in of how Prime31's plug-ins hear from the device: the native side answers a call on the
// next frame, not during it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeAnswers : MonoBehaviour
{
	private static NativeAnswers s_Instance;
	private List<Action> m_Answers = new List<Action>();

	public static void Answer(Action TheAnswer)
	{
		if (null == s_Instance)
		{
			GameObject Answering = new GameObject("NativeAnswers");
			DontDestroyOnLoad(Answering);
			s_Instance = Answering.AddComponent<NativeAnswers>();
		}
		s_Instance.m_Answers.Add(TheAnswer);
	}

	public void Update()
	{
		List<Action> Answers = m_Answers;
		m_Answers = new List<Action>();
		foreach (Action Looper in Answers)
		{
			Looper();
		}
	}
}
