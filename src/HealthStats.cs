/*
 * Extends PopulationCounter so that any change in the counted population marks the stats dirty,
 * and the next Update broadcasts one fresh HealthStatsContainer. Each container is built by asking
 * two separate GameObjects, found lazily through broadcasts and then cached, for the good and bad
 * counts. Those counts are combined with this counter's total into ratios and a score. The same
 * data answers "GetHealthStats" requests while the component is enabled. The current patient and
 * organ indices are static, so every instance reports the same ones.
 */
using UnityEngine;

/// <summary>
/// This class implements counting how much of a population is healthy and not healthy.
/// When a change in how a population is counted, a messages is broadcast containing the latest statistics.
/// </summary>
public class HealthStats : PopulationCounter
{
	/// <summary>
	/// Static and shared by all instances; until set, they hold their default values, Mouth and 0.
	/// </summary>
	private static GameConstants.EOrganIndex s_CurrentOrganIndex;
	private static int s_CurrentPatientIndex;

	//Variables for the managers of population counting
	private GameObject m_HealthStatsGoodGameObject = null;
	private GameObject m_HealthStatsBadGameObject = null;

	private bool m_AreHealthStatsDirty = false;

	public class HealthStatsContainer
	{
		public int m_GoodCoatPopulationCount = 0;
		public int m_BadPopulationCount = 0;
		public int m_BadPopulationCreatedCount = 0;
		public int m_BadPopulationDestroyedCount = 0;
		public int m_TotalPopulationCount = 0;
		public float m_HealthRatio = 0.0f;
		public float m_UnhealthRatio = 0.0f;
		public int m_Score = 0;
		/// <summary>
		/// Defaults are one past the last valid patient and organ; they stay so when the stats
		/// GameObjects cannot be found.
		/// </summary>
		public int m_PatientIndex = GameConstants.s_NumPatients;
		public GameConstants.EOrganIndex m_OrganIndex = GameConstants.EOrganIndex.Count;

		public override string ToString()
		{
			return string.Format("Patient {0}, Organ {1}, Good: {2}, Bad: {3}, BadCreated: {4}, BadDestroyed: {5}, Total: {6}, Health Ratio: {7}, Unhealth Ratio: {8}, Score: {9}",
				m_PatientIndex,
				m_OrganIndex,
				m_GoodCoatPopulationCount,
				m_BadPopulationCount,
				m_BadPopulationCreatedCount,
				m_BadPopulationDestroyedCount,
				m_TotalPopulationCount,
				m_HealthRatio.ToString("F2"),
				m_UnhealthRatio.ToString("F2"),
				m_Score.ToString());
		}
	}

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
	}

	public override void OnEnable()
	{
		base.OnEnable();

		// Register message handler
		Messenger<HealthStatsContainer>.AddListener(gameObject, "GetHealthStats", OnGetHealthStats);
	}

	public override void OnDisable()
	{
		base.OnDisable();

		// Deregister message handler
		Messenger<HealthStatsContainer>.RemoveListener(gameObject, "GetHealthStats", OnGetHealthStats);
	}

	public void Update()
	{
		// Several count changes within one frame yield a single broadcast.
		if (m_AreHealthStatsDirty)
		{
			BroadcastHealthStatsChanged();
			m_AreHealthStatsDirty = false;
		}
	}

	public static void SetCurrentOrganIndex(GameConstants.EOrganIndex CurrentOrganIndex)
	{
		s_CurrentOrganIndex = CurrentOrganIndex;
	}

	public static GameConstants.EOrganIndex GetCurrentOrganIndex()
	{
		return s_CurrentOrganIndex;
	}

	public static void SetCurrentPatientIndex(int CurrentPatientIndex)
	{
		s_CurrentPatientIndex = CurrentPatientIndex;
	}

	public static int GetCurrentPatientIndex()
	{
		return s_CurrentPatientIndex;
	}

	// PopulationCounter Implemenation
	protected override void OnPopulationCountChanged(int CountDelta)
	{
		// Call parent class function
		base.OnPopulationCountChanged(CountDelta);

		m_AreHealthStatsDirty = true;
	}

	private void OnGetHealthStats(ref HealthStatsContainer HealthStats)
	{
		// Replaces the caller's reference with a newly built container rather than filling the one
		// passed in.
		GetHealthStats(out HealthStats);
	}

	private void GetHealthStats(out HealthStatsContainer HealthStats)
	{
		HealthStats = new HealthStatsContainer();

		if (GetHealthStatsGameObjects())
		{
			HealthStats.m_PatientIndex = s_CurrentPatientIndex;
			HealthStats.m_OrganIndex = s_CurrentOrganIndex;

			// Counts start at 0, so they stay 0 if no listener answers.
			int GoodPopulationCount = 0;
			Messenger<int>.Broadcast(m_HealthStatsGoodGameObject, "GetGoodHealthStats", ref GoodPopulationCount);
			HealthStats.m_GoodCoatPopulationCount = GoodPopulationCount;

			int BadPopulationCount = 0;
			int BadPopulationCreatedCount = 0;
			int BadPopulationDestroyedCount = 0;
			Messenger<int, int, int>.Broadcast(m_HealthStatsBadGameObject, "GetBadHealthStats", ref BadPopulationCount, ref BadPopulationCreatedCount, ref BadPopulationDestroyedCount);
			HealthStats.m_BadPopulationCount = BadPopulationCount;
			HealthStats.m_BadPopulationCreatedCount = BadPopulationCreatedCount;
			HealthStats.m_BadPopulationDestroyedCount = BadPopulationDestroyedCount;

			HealthStats.m_TotalPopulationCount = m_PopulationCount;

			if (m_PopulationCount > 0)
			{
				HealthStats.m_HealthRatio = (float)GoodPopulationCount / m_PopulationCount;
				HealthStats.m_UnhealthRatio = (float)BadPopulationCount / m_PopulationCount;
				// Example: 30 good, 10 bad and a total of 40 give ratios of 0.75 and 0.25; with 6
				// bad destroyed, the score is 75 * 6 = 450. The score uses the ratio before the
				// four-decimal rounding below, which turns 2/3 into 0.6667.
				HealthStats.m_Score = Mathf.RoundToInt(HealthStats.m_HealthRatio * 100.0f) * HealthStats.m_BadPopulationDestroyedCount;

				HealthStats.m_HealthRatio = Mathf.RoundToInt(HealthStats.m_HealthRatio * 10000.0f) / 10000.0f;
				HealthStats.m_UnhealthRatio = Mathf.RoundToInt(HealthStats.m_UnhealthRatio * 10000.0f) / 10000.0f;
			}
			else
			{
				// An empty population gets zeros, which avoids dividing by zero.
				HealthStats.m_HealthRatio = 0.0f;
				HealthStats.m_UnhealthRatio = 0.0f;
				HealthStats.m_Score = 0;
			}
		}
	}

	private bool GetHealthStatsGameObjects()
	{
		// Looked up once and cached; while still null, every call broadcasts again. If the good
		// object is missing, the bad one is not requested.
		if (null == m_HealthStatsGoodGameObject)
		{
			Messenger<GameObject>.BroadcastToAllListeners("GetHealthStatsGoodGameObject", ref m_HealthStatsGoodGameObject);
			if (null == m_HealthStatsGoodGameObject)
			{
				Utilities.LogError(gameObject, "Failed to get HealthStatsGood GameObject!");
				return false;
			}
		}

		if (null == m_HealthStatsBadGameObject)
		{
			Messenger<GameObject>.BroadcastToAllListeners("GetHealthStatsBadGameObject", ref m_HealthStatsBadGameObject);
			if (null == m_HealthStatsBadGameObject)
			{
				Utilities.LogError(gameObject, "Failed to get HealthStatsBad GameObject!");
				return false;
			}
		}

		return true;
	}

	private void BroadcastHealthStatsChanged()
	{
		HealthStatsContainer HealthStats;
		GetHealthStats(out HealthStats);

		// Every listener is given this freshly built container.
		Messenger<HealthStatsContainer>.BroadcastToAllListeners("HealthStatsChanged", ref HealthStats);
	}
}
