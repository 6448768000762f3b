/*
 * Reports a good population's current size over Messenger, adding no counters of its own on top of
 * the inherited PopulationCounter. The lifecycle overrides call their base versions. OnEnable
 * registers two listeners on this gameObject, one returning the GameObject and one filling a
 * single int with m_PopulationCount, and OnDisable removes them with the same names and
 * signatures. Unlike the bad population, no created or destroyed totals are kept, so a request
 * only ever learns the current count.
 */
using UnityEngine;

/// <summary>
/// Health Stats Good - Coders get to cover both positive and negative cases.  
/// From an Interfaces perspective, this class focuses on only doing *GOOD* work, and leaves the bad to the HealthStatsBad class.
/// From an SRP perspective, the HealthStatsGood class has stong Separation of Responsibilities, but ultimately the 
/// class (or maybe more appropriately the parent class - PopulationCounter.cs) should be split further (see remarks in PopulationCounter.cs)
/// </summary>
public class HealthStatsGood : PopulationCounter
{
  #region Unity Methods

  #region Construction
  public HealthStatsGood()
  {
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
    Messenger<GameObject>.AddListener(gameObject, "GetHealthStatsGoodGameObject", OnGetHealthStatsGoodGameObject);
    // A single-int signature: a requester must broadcast one ref int under this name, not the
    // three-int form used for the bad population.
    Messenger<int>.AddListener(gameObject, "GetGoodHealthStats", OnGetGoodHealthStats);
  }

  public override void OnDisable()
  {
    base.OnDisable();
    Messenger<GameObject>.RemoveListener(gameObject, "GetHealthStatsGoodGameObject", OnGetHealthStatsGoodGameObject);
    // Mirrors OnEnable exactly so the listeners don't outlive the enabled state.
    Messenger<int>.RemoveListener(gameObject, "GetGoodHealthStats", OnGetGoodHealthStats);
  }
  #endregion /Construction
  #endregion /Unity Methods

  #region Messenger Event Callbacks

  /// <summary>
  /// On Get Health Stats Good object.
  /// Typically during the lesson, the Instructor will start off with "good" communication social fences.  
  /// That is, we're not going to pass the object *ENTIRELY* except in limited special cases.  
  /// I start off slowly - getting coders used to specifying what information will be passed using Messenger - as opposed to brute force. 
  /// </summary>
  /// <param name="HealthStatsGoodGameObject">Health Stats good game object.</param>
  private void OnGetHealthStatsGoodGameObject(ref GameObject HealthStatsGoodGameObject)
  {
    // Writes through ref, so the broadcaster's variable receives this GameObject.
    HealthStatsGoodGameObject = gameObject;
  }

  /// <summary>
  /// On Get Good Health Stats.
  /// I have good fences, but Slightly better NO? still needs some work, but organized slightly better than a straight "have at it" request...
  /// </summary>
  /// <param name="GoodCoatPopulationCount">Good coat population count.</param>
  private void OnGetGoodHealthStats(ref int GoodCoatPopulationCount)
  {
    // The ref is forwarded as out, so the requester's earlier value is always replaced.
    GetGoodHealthStats(out GoodCoatPopulationCount);
  }

  /// <summary>
  /// Gets the good coat statistics.
  /// Now I separate the method that provides the work to access the PCounter, and CreatedCount on the basis 
  /// that I'm an organized coder, and someday maybe I *won't* want to implement this as a Broadcast/Listen method 
  /// and instead, that I would call this work from elsewhere (Including the lessons standard algorithms for an Automation engine). 
  /// By doing this work separately, I don't break the automation engine, and I keep my code more loosely coupled.
  /// </summary>
  /// <param name="GoodCoatPopulationCount">Good coat population count.</param>
  private void GetGoodHealthStats(out int GoodCoatPopulationCount)
  {
    // Only the current count, taken straight from the inherited field.
    GoodCoatPopulationCount = m_PopulationCount;
  }
  #endregion /Messenger Event Callbacks
}
