/*
 * Waits m_Delay seconds, then loads the listed scenes in order, starting each only after the
 * previous one finishes, and broadcasts ExtraScenesLoaded when the last is done. With no scenes
 * listed it loads the next build level instead.
 */
using UnityEngine;
using System.Collections;

public class LoadExtraScenes : MonoBehaviour
{
	public bool m_Additive = true;
	public string[] m_Scenes;
	public float m_Delay;
	
	private AsyncOperation[] m_Loads;
	
	void Start()
	{
		m_Loads = new AsyncOperation[m_Scenes.Length];
		
		StartCoroutine(CheckLoad());
	}
	
	IEnumerator CheckLoad()
	{
		yield return new WaitForSeconds(m_Delay);
		
		if (m_Scenes.Length > 0)
		{
			bool Loop = true;
			while (Loop)
			{
				// Each pass, run every 0.25 seconds, skips finished loads and either starts the
				// first unstarted one or stops at one still running.
				for (int Index = 0 ; Index < m_Scenes.Length; ++Index)
				{
					if (null == m_Loads[Index])
					{
						if (m_Additive)
						{
							m_Loads[Index] = Application.LoadLevelAdditiveAsync(m_Scenes[Index]);
						}
						else
						{
							m_Loads[Index] = Application.LoadLevelAsync(m_Scenes[Index]);
						}
						break;
					}
					if (m_Loads[Index].isDone)
					{
						if (Index == m_Scenes.Length-1)
						{
							Loop = false;
							// the other scenes have been loaded we can proceed
							Messenger.BroadcastToAllListeners("ExtraScenesLoaded");
						}
						continue;
					}
					break;
				}
				yield return new WaitForSeconds(0.25f);
			}
		}
		else
		{
			int NextLevel = Application.loadedLevel + 1;
			// Past the last build level it wraps back to level 0.
			if (NextLevel > Application.levelCount - 1)
				NextLevel = 0;
			
			Application.LoadLevelAsync(NextLevel);
		}
	}
}
