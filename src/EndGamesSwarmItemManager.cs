using UnityEngine;
using System.Linq;

/* \brief A specialized SwarmItemManager for EndGames
 * 
 * \details This SwarmItemManager coordinates the instantiation of prefabs to ensure that
 * items exist at the appropriate densities or population levels. However, this specialized
 * SwarmItemManager additionally supports the reference counting of Instantiated Objects. This
 * means that you can, at runtime, query how many instances of a particular object are instantiated
 * in existance at the current time, and how many instantiations can take place without
 * exceeding specified limits. Additionally, rather than specifying the population amounts at the
 * prefab level, this SwarmItemManager supports the concept of a population group, which allows
 * one to define population limits on a per group basis, encompassing multiple Prefabs.
 * 
 * \note The Instantiated GameObject instances must have the EndGamesSwarmItem script
 * attached to them. Otherwise this SwarmItemManager will not detect them, and their
 * instantiations and destruction can not be communicated to the SwarmItemManager.
 * 
 * \note This SwarmItemManager does not support the Pruning feature! Attempts to enable this
 * feature will result in logged errors.
 */
public class EndGamesSwarmItemManager : SwarmItemManager
{
	/** \name Setup
	 * \{
	 */
	public const float s_SetupDelay = 0.5f;
	public string m_SceneToLoadOnceSetUp;
	public UIProgressBar m_ProgressBar;
	public bool m_InitializeAsynchronously;
	public PopulationGroup[] m_PopulationGroups;
	
	[System.Serializable]
	public class PopulationGroup
	{
		public EndGamesSwarmItem[] m_PrefabSwarmItems;
		public int m_MaxPopulationCount;
		
		/// \details Populated automatically as an aid for speedy processing. 
		[HideInInspector]
		public int[] m_PrefabsSwarmItemPrefabIndices;
	}
	
	/// Decides whether an active SwarmItem is counted by GetQualifiedInstanceCount
	public delegate bool InstanceCountQualifier(SwarmItem TestSwarmItem);
	/// \}
	
	/** \name References
	 * \{
	 */
	// A reference to the scene SwarmItemManager
	private static EndGamesSwarmItemManager s_Instance = null;
	/// \}
	
	/// Whether the items have been set up, and whether they are being set up now
	private bool m_IsInitialized = false;
	private bool m_IsInitializing = false;
	
	public void Awake()
	{
	}

	/// Sets up this EndGamesSwarmItemManager once all Scene objects are set up
	public void Start()
	{
		Debug.Log("Setting up EndGamesSwarmItemManager...");
		Invoke("Setup", s_SetupDelay);
	}
	
	// Register to receive EventQueue messages
    public void OnEnable()
    {
        Messenger<EndGamesSwarmItem, int, bool>.AddListener(gameObject, "EndGamesSwarmItemManagerGetInstanceCount", OnEndGamesSwarmItemManagerGetInstanceCount);
        Messenger<EndGamesSwarmItem, InstanceCountQualifier, int, bool>.AddListener(gameObject, "EndGamesSwarmItemManagerGetQualifiedInstanceCount", OnEndGamesSwarmItemManagerGetQualifiedInstanceCount);
        Messenger<EndGamesSwarmItem, int, bool>.AddListener(gameObject, "EndGamesSwarmItemManagerGetMaxInstantiateCount", OnEndGamesSwarmItemManagerGetMaxInstantiateCount);
        Messenger<EndGamesSwarmItem, Vector3, Quaternion, GameObject, bool>.AddListener(gameObject, "EndGamesSwarmItemManagerInstantiate", OnEndGamesSwarmItemManagerInstantiate);
        Messenger<EndGamesSwarmItem, bool>.AddListener(gameObject, "EndGamesSwarmItemManagerDestroy", OnEndGamesSwarmItemManagerDestroy);
    }
	
	// Unregister to not receive EventQueue messages
    public void OnDisable()
    {
        Messenger<EndGamesSwarmItem, int, bool>.RemoveListener(gameObject, "EndGamesSwarmItemManagerGetInstanceCount", OnEndGamesSwarmItemManagerGetInstanceCount);
        Messenger<EndGamesSwarmItem, InstanceCountQualifier, int, bool>.RemoveListener(gameObject, "EndGamesSwarmItemManagerGetQualifiedInstanceCount", OnEndGamesSwarmItemManagerGetQualifiedInstanceCount);
        Messenger<EndGamesSwarmItem, int, bool>.RemoveListener(gameObject, "EndGamesSwarmItemManagerGetMaxInstantiateCount", OnEndGamesSwarmItemManagerGetMaxInstantiateCount);
        Messenger<EndGamesSwarmItem, Vector3, Quaternion, GameObject, bool>.RemoveListener(gameObject, "EndGamesSwarmItemManagerInstantiate", OnEndGamesSwarmItemManagerInstantiate);
        Messenger<EndGamesSwarmItem, bool>.RemoveListener(gameObject, "EndGamesSwarmItemManagerDestroy", OnEndGamesSwarmItemManagerDestroy);
    }
	
	/// Called once per frame by Unity Engine to update functionality
	public void Update()
	{
		if (m_IsInitialized)
		{
			FrameUpdate();
		}
	}
	
	/// \return A reference to the static instance of this EndGamesSwarmItemManager
	public static EndGamesSwarmItemManager GetInstance()
	{
		return s_Instance;
	}
	
	/// \return Whether or not the EndGamesSwarmItemManager is asynchronously creating its instances
	public bool GetIsInitializing()
	{
		return m_IsInitializing;
	}
	
	/// Deactivates all active items
	public void DeactivateAllActiveItems()
	{
		// Note: Here we must be careful to use a copy of the list since Destroy calls Die on the
		// SwarmItem instance itself, which sets off a chain of events of which one is the removal
		// death callback of which will remove the SwarmItem from the activeItems List.
		foreach(PrefabItemLists PrefabItemLists in _prefabItemLists)
		{
			var ActiveItemsCopy = new System.Collections.Generic.LinkedList<SwarmItem>(PrefabItemLists.activeItems);
			
			bool Handled = false;
			foreach(var SwarmItem in ActiveItemsCopy)
			{
				DestroyGameObject((EndGamesSwarmItem)SwarmItem, out Handled);
			}
		}
	}
	
	/** \name Staticly Accessible Overloads
	 * Staticly Accessible Overloads to the notification-based setup of this script instance.
	 * \{
	 */
	/// Returns the number of instantiated Objects instances of the provided SwarmItem
	public static int GetInstanceCount(EndGamesSwarmItem PrefabEndGamesSwarmItem, out bool Handled)
	{
		int InstanceCount = 0;
		Handled = false;
		
		if (null != PrefabEndGamesSwarmItem)
		{
			s_Instance.OnEndGamesSwarmItemManagerGetInstanceCount(ref PrefabEndGamesSwarmItem, ref InstanceCount, ref Handled);
		}
		
		return InstanceCount;
	}
	
	/// Returns the number of instantiated Objects instances of the provided SwarmItem
	public static int GetQualifiedInstanceCount(EndGamesSwarmItem PrefabEndGamesSwarmItem, InstanceCountQualifier Qualifier, out bool Handled)
	{
		int InstanceCount = 0;
		Handled = false;
		
		if (null != PrefabEndGamesSwarmItem)
		{
			s_Instance.OnEndGamesSwarmItemManagerGetQualifiedInstanceCount(ref PrefabEndGamesSwarmItem, ref Qualifier, ref InstanceCount, ref Handled);
		}
		
		return InstanceCount;
	}
	
	/// Returns the number of instances that can be instantiated without exceeding
	/// any of the set constraints for the Prefab
	public static int GetMaxInstantiateCount(EndGamesSwarmItem PrefabEndGamesSwarmItem, out bool Handled)
	{
		// Note: Here we must check the max population counts of each population group,
		// and use the minimum number of the allowable population size by population group
		// or by Prefab SwarmItem limits
		int MaxInstantiateCount = 0;
		Handled = false;
		
		if (null != PrefabEndGamesSwarmItem)
		{
			s_Instance.OnEndGamesSwarmItemManagerGetMaxInstantiateCount(ref PrefabEndGamesSwarmItem, ref MaxInstantiateCount, ref Handled);
		}
		
		return MaxInstantiateCount;
	}
	
	/// Returns the number of instances that can be instantiated without exceeding
	/// any of the set constraints for the Prefab
	public static int GetMaxInstantiateCount(GameObject Prefab, out bool Handled)
	{
		// Note: Here we must check the max population counts of each population group,
		// and use the minimum number of the allowable population size by population group
		// or by Prefab SwarmItem limits
		int MaxInstantiateCount = 0;
		Handled = false;
		
		if (null != Prefab)
		{
			EndGamesSwarmItem PrefabEndGamesSwarmItem = Prefab.GetComponentInChildren<EndGamesSwarmItem>();
			if (null != PrefabEndGamesSwarmItem)
			{
				return GetMaxInstantiateCount(PrefabEndGamesSwarmItem, out Handled);
			}
		}
		
		return MaxInstantiateCount;
	}
	
	/// \brief Instantiates a new instance of the specified EndGamesSwarmItem
	/// 
	/// \param PrefabEndGamesSwarmItem
	/// A reference to the prefab EndGamesSwarmItem to be instantiated
	/// \param Position
	/// The position at which to create the new instance of the EndGamesSwarmItem
	/// 
	/// \returns
	/// A reference to a newly instantiated instance of the specified EndGamesSwarmItem
	public static GameObject InstantiateGameObject(EndGamesSwarmItem PrefabEndGamesSwarmItem, out bool Handled, Vector3 Position, Quaternion Rotation)
	{
		GameObject NewObject = null;
		Handled = false;
		if (null != PrefabEndGamesSwarmItem)
		{
			s_Instance.OnEndGamesSwarmItemManagerInstantiate(ref PrefabEndGamesSwarmItem, ref Position, ref  Rotation, ref NewObject, ref Handled);
		}
		
		return NewObject;
	}

	/// \brief Instantiates a new instance of the specified EndGamesSwarmItem
	/// 
	/// \param PrefabEndGamesSwarmItem
	/// A reference to the prefab EndGamesSwarmItem to be instantiated
	/// \param Position
	/// The position at which to create the new instance of the EndGamesSwarmItem
	/// 
	/// \returns
	/// A reference to a newly instantiated instance of the specified EndGamesSwarmItem
	public static GameObject InstantiateGameObject(EndGamesSwarmItem PrefabEndGamesSwarmItem, out bool Handled, Vector3 Position)
	{
		Quaternion Rotation = Quaternion.identity;
		return InstantiateGameObject(PrefabEndGamesSwarmItem, out Handled, Position, Rotation);
	}

	/// \brief Instantiates a new instance of the specified EndGamesSwarmItem
	/// 
	/// \param PrefabEndGamesSwarmItem A reference to the prefab EndGamesSwarmItem to be instantiated
	/// 
	/// \returns A reference to a newly instantiated instance of the specified EndGamesSwarmItem
	public static GameObject InstantiateGameObject(EndGamesSwarmItem PrefabEndGamesSwarmItem, out bool Handled)
	{
		Vector3 Position = Vector3.zero;
		return InstantiateGameObject(PrefabEndGamesSwarmItem, out Handled, Position);
	}
	
	/// \brief Instantiates a new instance of the specified EndGamesSwarmItem
	/// 
	/// \param PrefabEndGamesSwarmItem
	/// A reference to the prefab EndGamesSwarmItem to be instantiated
	/// \param Position
	/// The position at which to create the new instance of the EndGamesSwarmItem
	/// 
	/// \returns
	/// A reference to a newly instantiated instance of the specified EndGamesSwarmItem
	public static GameObject InstantiateGameObject(GameObject Prefab, out bool Handled, Vector3 Position, Quaternion Rotation)
	{
		GameObject NewObject = null;
		Handled = false;
		
		if (null != Prefab)
		{
			EndGamesSwarmItem PrefabEndGamesSwarmItem = Prefab.GetComponent<EndGamesSwarmItem>();
			if (null != PrefabEndGamesSwarmItem)
			{
				NewObject = InstantiateGameObject(PrefabEndGamesSwarmItem, out Handled, Position, Rotation);
			}
		}
		
		return NewObject;
	}

	/// \brief Instantiates a new instance of the specified EndGamesSwarmItem
	/// 
	/// \param PrefabEndGamesSwarmItem
	/// A reference to the prefab EndGamesSwarmItem to be instantiated
	/// \param Position
	/// The position at which to create the new instance of the EndGamesSwarmItem
	/// 
	/// \returns
	/// A reference to a newly instantiated instance of the specified EndGamesSwarmItem
	public static GameObject InstantiateGameObject(GameObject Prefab, out bool Handled, Vector3 Position)
	{
		Quaternion Rotation = Quaternion.identity;
		return InstantiateGameObject(Prefab, out Handled, Position, Rotation);
	}

	/// \brief Instantiates a new instance of the specified EndGamesSwarmItem
	/// 
	/// \param PrefabEndGamesSwarmItem A reference to the prefab EndGamesSwarmItem to be instantiated
	/// 
	/// \returns A reference to a newly instantiated instance of the specified EndGamesSwarmItem
	public static GameObject InstantiateGameObject(GameObject Prefab, out bool Handled)
	{
		Vector3 Position = Vector3.zero;
		return InstantiateGameObject(Prefab, out Handled, Position);
	}
	
	/// \brief Destroys the specified instance of EndGamesSwarmItem
	/// 
	/// \note This only destroys the GameObject behavior of the EndGamesSwarmItem, and
	/// marks the GameObject as inactive. The actual destruction of the GameObject
	/// must be accomplished with Object.Destroy.
	/// 
	/// \param TargetGameObjectEndGamesSwarmItem A reference to the EndGamesSwarmItem component
	/// of the GameObject to be destroyed
	public static void DestroyGameObject(EndGamesSwarmItem TargetGameObjectEndGamesSwarmItem, out bool Handled)
	{
		Handled = false;
		if (null != TargetGameObjectEndGamesSwarmItem)
		{
			s_Instance.OnEndGamesSwarmItemManagerDestroy(ref TargetGameObjectEndGamesSwarmItem, ref Handled);
		}
	}
	
	/// \brief Destroys the specified instance of GameObject
	/// 
	/// \note This only destroys the GameObject behavior of the EndGamesSwarmItem, and
	/// marks the GameObject as inactive. The actual destruction of the GameObject
	/// must be accomplished with Object.Destroy.
	/// 
	/// \param TargetGameObject A reference to the GameObject to be destroyed
	public static void DestroyGameObject(GameObject TargetGameObject, out bool Handled)
	{
		Handled = false;
		if (null != TargetGameObject)
		{
			EndGamesSwarmItem TargetGameObjectEndGamesSwarmItem = TargetGameObject.GetComponent<EndGamesSwarmItem>();
			if (null != TargetGameObjectEndGamesSwarmItem)
			{
				DestroyGameObject(TargetGameObjectEndGamesSwarmItem, out Handled);
			}
		}
	}
	/// \}
	
	/** \name SwarmItemManager overloads
	 * \{
	 */
	protected override void InitializeWithInactiveItems()
	{
		if (!m_InitializeAsynchronously)
		{
			base.InitializeWithInactiveItems();
			LoadScene();
		}
		else
		{
			StartCoroutine("InitializeInactiveItems");
		}
	}
	/// \}

	/** Sets up the EndGamesSwarmItemManager
	 * \{
	 */
	/// Sets up the EndGamesSwarmItemManager
	private void Setup()
	{
		if (null == s_Instance)
		{
			m_IsInitializing = true;
			s_Instance = this;
			
			// Verify population groups
			if (null != m_PopulationGroups)
			{
				for (int PopulationGroupIndex = 0; PopulationGroupIndex < m_PopulationGroups.Length; PopulationGroupIndex++)
				{
					PopulationGroup TestPopulationGroup = m_PopulationGroups[PopulationGroupIndex];
					
					if (null != TestPopulationGroup)
					{
						TestPopulationGroup.m_PrefabsSwarmItemPrefabIndices = new int[TestPopulationGroup.m_PrefabSwarmItems.Length];
						
						for (int PrefabIndex = 0; PrefabIndex < TestPopulationGroup.m_PrefabSwarmItems.Length; PrefabIndex++)
						{
							EndGamesSwarmItem PrefabSwarmItem = TestPopulationGroup.m_PrefabSwarmItems[PrefabIndex];
							if (null != PrefabSwarmItem)
							{
								// Set the instance up with its population group
								PrefabSwarmItem.SetPopulationGroup(TestPopulationGroup);
								
								// Verify that no other Population group has this prefab listed
								for (int TestGroupIndex = PopulationGroupIndex + 1; TestGroupIndex < m_PopulationGroups.Length; TestGroupIndex++)
								{
									PopulationGroup OtherPopulationGroup = m_PopulationGroups[TestGroupIndex];
									if (null != OtherPopulationGroup)
									{
										bool EntryFound = OtherPopulationGroup.m_PrefabSwarmItems.Contains(PrefabSwarmItem);
										if (EntryFound)
										{
											Utilities.LogError(gameObject, PrefabSwarmItem.gameObject.name + " is referenced in PopulationGroup " + PopulationGroupIndex + " and " + TestGroupIndex + "!");
										}
									}
								}
								
								// Resolve SwarmItemPrefabIndex of PrefabSwarmItem?
								int SwarmItemPrefabIndex = -1;
								if (ManagesGameObjectsForPrefab(PrefabSwarmItem.gameObject, out SwarmItemPrefabIndex))
								{
									TestPopulationGroup.m_PrefabsSwarmItemPrefabIndices[PrefabIndex] = SwarmItemPrefabIndex;
								}
								else
								{
									Utilities.LogError(gameObject, "PopulationGroup Prefab " + PrefabSwarmItem.gameObject.name + " is not manged by this EndGamesSwarmItemManager!");
								}
							}
						}
					}
				}
			}
			
			foreach (PrefabItem PrefabSwarmItem in itemPrefabs)
			{
				if (PrefabSwarmItem.inactivePrunePercentage > 0.0f)
				{
					Utilities.LogError(gameObject, "Pruning is not supported by EndGamesSwarmItemManager!");
				}
			}
			
			// Initialize (asynchronously, InitializeInactiveItems marks the end)
			Initialize();
			
			if (!m_InitializeAsynchronously)
			{
				m_IsInitializing = false;
				m_IsInitialized = true;
			}
			
			Debug.Log("EndGamesSwarmItemManager is set up!");
		}
	}
	
	/// Asynchronously Initializes the inactive items
	private System.Collections.IEnumerator InitializeInactiveItems()
	{
		Debug.Log("EndGamesSwarmItemManager is initializing inactive items...");
		
        // Determine how many items we must instantiate
        int NumSteps = 0;
        for (int ItemPrefabIndex = 0; ItemPrefabIndex < itemPrefabs.Length; ItemPrefabIndex++)
        {
            NumSteps += itemPrefabs[ItemPrefabIndex].initialInactiveItemCount * 2;
        }

		// Reset Progress Bar
		if (null != m_ProgressBar)
		{
			m_ProgressBar.Value = 0.0f;
		}

		// Determine initial inactive values
        int CurrentStep = 0;
        Vector3 Position = gameObject.transform.position;
        Quaternion Rotation = gameObject.transform.rotation;

		// Iterate over Item Prefabs
        for (int ItemPrefabIndex = 0; ItemPrefabIndex < itemPrefabs.Length; ItemPrefabIndex++)
        {
        	// Prepare instantiation
            PrefabItem CurrentPrefabItem = itemPrefabs[ItemPrefabIndex];
			System.Collections.Generic.List<SwarmItem> NewSwarmItems = new System.Collections.Generic.List<SwarmItem>();
			
			// Instantiate SwarmItem instances
            for (int CountIndex = 0; CountIndex < CurrentPrefabItem.initialInactiveItemCount; CountIndex++)
            {
				// Instantiate
                SwarmItem NewSwarmItem = ActivateItem(ItemPrefabIndex, Position, Rotation);
                NewSwarmItems.Add(NewSwarmItem);
				
				// Update Progress
                CurrentStep++;
                if (null != m_ProgressBar)
                {
                	m_ProgressBar.Value = (float)CurrentStep / NumSteps;
                }
            }
			
			// Deactivate
            for (int SwarmItemIndex = 0; SwarmItemIndex < NewSwarmItems.Count; SwarmItemIndex++)
            {
                NewSwarmItems[SwarmItemIndex].Kill();
				
                CurrentStep++;
                if (null != m_ProgressBar)
                {
					m_ProgressBar.Value = (float)CurrentStep / NumSteps;
                }
            }

			// Continue
            yield return null;
        }
		
        Debug.Log("EndGamesSwarmItemManager is done initializing inactive items!");
		m_IsInitializing = false;
		m_IsInitialized = true;
		LoadScene();
	}
	
	/// \brief Loads the specified scene
	///
	/// \note Optional, @see m_SceneToLoadOnceSetUp
	private void LoadScene()
	{
		if (false == string.IsNullOrEmpty(m_SceneToLoadOnceSetUp))
		{
			Application.LoadLevel(m_SceneToLoadOnceSetUp);
		}
	}
	/// \}
	
	/** \name Notification Callbacks
	 * \{
	 */
	/// \brief Answers the questions of the number of instantiated Objects instances
	/// of the specified SwarmItem
	private void OnEndGamesSwarmItemManagerGetInstanceCount(ref EndGamesSwarmItem PrefabEndGamesSwarmItem, ref int InstanceCount, ref bool Handled)
	{
		// If not set before
		if (null != PrefabEndGamesSwarmItem && false == Handled)
		{
			// Find Prefab in item prefabs, and if found, return count of active items
			int SwarmItemPrefabIndex = -1;
			if (ManagesGameObjectsForPrefab(PrefabEndGamesSwarmItem.gameObject, out SwarmItemPrefabIndex))
			{
				Handled = true;
				InstanceCount = GetInstanceCount(SwarmItemPrefabIndex);
			}
		}
	}
	
	/// \brief Answers the questions of the number of instantiated Objects instances
	/// of the specified SwarmItem
	private void OnEndGamesSwarmItemManagerGetQualifiedInstanceCount(ref EndGamesSwarmItem PrefabEndGamesSwarmItem, ref InstanceCountQualifier Qualifier, ref int InstanceCount, ref bool Handled)
	{
		// If not set before
		if (null != PrefabEndGamesSwarmItem && false == Handled)
		{
			// Find Prefab in item prefabs, and if found, return count of active items
			int SwarmItemPrefabIndex = -1;
			if (ManagesGameObjectsForPrefab(PrefabEndGamesSwarmItem.gameObject, out SwarmItemPrefabIndex))
			{
				Handled = true;
				InstanceCount = GetQualifiedInstanceCount(SwarmItemPrefabIndex, Qualifier);
			}
		}
	}
	
	/// \brief Answers the questions of  the maximum number of instances that can be instantiated
	/// of the specified EndGamesSwarmItem without violating the configuration of this
	/// EndGamesSwarmItemManager
	private void OnEndGamesSwarmItemManagerGetMaxInstantiateCount(ref EndGamesSwarmItem PrefabEndGamesSwarmItem, ref int MaxInstantiateCount, ref bool Handled)
	{
		// If not set before
		if (null != PrefabEndGamesSwarmItem && false == Handled)
		{
			// Find Prefab in item prefabs, and if found, return count of active items
			int SwarmItemPrefabIndex = -1;
			if (ManagesGameObjectsForPrefab(PrefabEndGamesSwarmItem.gameObject, out SwarmItemPrefabIndex))
			{
				// Mark Handled
				Handled = true;
				
				// Does this Prefab belong to a PopulationGroup?
				PopulationGroup PrefabPopulationGroup = PrefabEndGamesSwarmItem.GetPopulationGroup();
				if (null != PrefabPopulationGroup)
				{
					// Calculate using PopulationGroup, within the Prefab's own limit
					MaxInstantiateCount = Mathf.Min(GetPopulationGroupMaxInstantiateCount(PrefabPopulationGroup), GetMaxInstantiateCount(SwarmItemPrefabIndex));
				}
				else
				{
					// Calculate the IsIntanceCount by deriving the max count of the EndGamesSwarmItem at Prefab Level,
					// and subtracting the active count
					MaxInstantiateCount = GetMaxInstantiateCount(SwarmItemPrefabIndex);
				}
			}
		}
	}
	
	/// \brief Answers the question to instantiate an object for the provided EndGamesSwarmItem prefab
	private void OnEndGamesSwarmItemManagerInstantiate(ref EndGamesSwarmItem PrefabEndGamesSwarmItem, ref Vector3 Position, ref Quaternion Rotation, ref GameObject NewGameObject, ref bool Handled)
	{
		// If not set before
		if (null != PrefabEndGamesSwarmItem && false == Handled)
		{
			// Find Prefab in managed item prefabs, and if found, activate instance
			int SwarmItemPrefabIndex = -1;
			if (ManagesGameObjectsForPrefab(PrefabEndGamesSwarmItem.gameObject, out SwarmItemPrefabIndex))
			{
				Handled = true;
				ActivateSwarmItem(SwarmItemPrefabIndex, Position, Rotation, out NewGameObject);
			}
		}
	}
	
	/// \brief Answers the question to destroy the instance of a GameObject with the provided EndGamesSwarmItem
	private void OnEndGamesSwarmItemManagerDestroy(ref EndGamesSwarmItem GameObjectToDestroyEndGamesSwarmItem, ref bool Handled)
	{
		// If not set before
		if (null != GameObjectToDestroyEndGamesSwarmItem && false == Handled)
		{
			// Find Prefab in managed item prefabs, and if found, deactivate instance
			int SwarmItemPrefabIndex = -1;
			if (ManagesGameObjectsForPrefab(GameObjectToDestroyEndGamesSwarmItem.GetPrefabPointer().GetPrefab(), out SwarmItemPrefabIndex))
			{
				Handled = true;
				DeactivateSwarmItem(GameObjectToDestroyEndGamesSwarmItem);
			}
		}
	}
	/// \}
	
	/** \name Hidden implementation
	 * \{
	 */
	/// \brief Returns whether or not this EndGamesSwarmItemManager manages the SwarmItem
	/// of the specified Prefab
	/// 
	/// \note If successful, and this EndGamesSwarmItemManager manages the
	/// SwarmItem, SwarmItemPrefabIndex will point to the index of the
	/// prefab in this EndGamesSwarmItemManager's itemPrefabs array.
	private bool ManagesGameObjectsForPrefab(GameObject Prefab, out int SwarmItemPrefabIndex)
	{
		SwarmItemPrefabIndex = -1;
		
		// Iterate over registered Item Prefabs to find a match
		for (int PrefabIndex = 0; PrefabIndex < itemPrefabs.Length; PrefabIndex++)
		{
			if (itemPrefabs[PrefabIndex].prefab.GetInstanceID() == Prefab.GetInstanceID())
			{
				SwarmItemPrefabIndex = PrefabIndex;
				return true;
			}
		}
		
		return false;
	}
	
	/// \brief Returns the number of active instances of the specified Item Prefab
	///
	/// \param SwarmItemPrefabIndex
	/// The index of the swarm item prefab to return the number of aggregated instances from
	/// 
	/// \returns
	/// The number of active instances of an ItemPrefab
	private int GetInstanceCount(int SwarmItemPrefabIndex)
	{
		return _prefabItemLists[SwarmItemPrefabIndex].activeItems.Count;
	}
	
	
	/// \param SwarmItemPrefabIndex
	/// The index of the swarm item prefab to return the number of aggregated instances from
	/// 
	/// \returns
	/// The number of active instances of an ItemPrefab
	private int GetQualifiedInstanceCount(int SwarmItemPrefabIndex, InstanceCountQualifier Qualifier)
	{
		// Are we using the optional (expensive) path?
		if (null == Qualifier)
		{
			return GetInstanceCount(SwarmItemPrefabIndex);
		}
		
		
		// Determine the number of the active instances of the item prefab that match the qualifier
		int ActiveQualifiedInstancesCount = 0;
		foreach (var TestSwarmItem in _prefabItemLists[SwarmItemPrefabIndex].activeItems)
		{
			if (Qualifier(TestSwarmItem))
			{
				ActiveQualifiedInstancesCount++;
			}
		}
		
		return ActiveQualifiedInstancesCount;
	}

	/// \brief Performs the specific work of the generic GetMaxInstantiateCount.
	/// Returns the number of instances that can be instantiated without exceeding
	/// any of the set constraints for the Prefab.
	/// 
	/// \param SwarmItemPrefabIndex
	/// The index of the swarm item prefab to return the number to instantiate from
	/// 
	/// \returns
	/// The number of instances  this EndGamesSwarmItemManager can instantiate of a
	/// given Prefab without going over the constraints of the generation densities
	private int GetMaxInstantiateCount(int SwarmItemPrefabIndex)
	{
		int MaxInstantiateCount = itemPrefabs[SwarmItemPrefabIndex].maxItemCount - GetInstanceCount(SwarmItemPrefabIndex);
		
		return MaxInstantiateCount;
	}
	
	/// \brief Performs the specific work of the generic GetPopulationGroupMaxInstantiateCount.
	/// Returns the number of instances that can be instantiated without exceeding
	/// any of the set constraints for a given PopulationGroup
	private int GetPopulationGroupMaxInstantiateCount(PopulationGroup TargetPopulationGroup)
	{
		int MaxInstantiateCount = -1;
		
		if (null != TargetPopulationGroup)
		{
			// Determine the number of active EndGamesSwarmItems in this PopulationGroup
			int ActivePopulationGroupPopulationCount = 0;
			foreach (var SwarmItemPrefabIndex in TargetPopulationGroup.m_PrefabsSwarmItemPrefabIndices)
			{
				ActivePopulationGroupPopulationCount += GetInstanceCount(SwarmItemPrefabIndex);
			}
			
			MaxInstantiateCount = Mathf.Max(TargetPopulationGroup.m_MaxPopulationCount - ActivePopulationGroupPopulationCount, 0);
		}
		
		return MaxInstantiateCount;
	}

	/// \brief Instantiates a new instance of the specified EndGamesSwarmItem
	/// 
	/// \param SwarmItemPrefabIndex
	/// The EndGamesSwarmItem Prefab Index for which to instantiate an instance
	/// \param Position
	/// The position at which to create the new instance of the EndGamesSwarmItem
	/// 
	/// \returns
	/// A reference to a newly instantiated instance of the specified EndGamesSwarmItem
	private void ActivateSwarmItem(int SwarmItemPrefabIndex, Vector3 Position, Quaternion Rotation, out GameObject NewGameObject)
	{
		NewGameObject = null;
		
		SwarmItem NewSwarmItem = ActivateItem(SwarmItemPrefabIndex, Position, Rotation);
		if (null != NewSwarmItem)
		{
			NewGameObject = NewSwarmItem.gameObject;
		}
	}

	/// \brief Destroys the specified instance of GameObject
	/// 
	/// \note This only destroys the GameObject behavior of the EndGamesSwarmItem, and
	/// marks the GameObject as inactive. The actual destruction of the GameObject
	/// must be accomplished with Object.Destroy.
	/// 
	/// \param GameObjectToDestroyEndGamesSwarmItem A reference to the EndGamesSwarmItem component
	/// of the GameObject to be destroyed
	private void DeactivateSwarmItem(EndGamesSwarmItem GameObjectToDestroyEndGamesSwarmItem)
	{
		GameObjectToDestroyEndGamesSwarmItem.Kill();
	}
	/// \}
}
