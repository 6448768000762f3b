/*
 * Keeps a bad population's current size, read from the inherited m_PopulationCount, and adds its
 * own running totals of members created and destroyed, then answers requests for these over
 * Messenger. Each lifecycle and event override calls the PopulationCounter version first, and the
 * spawn and destroy handlers then bump this class's totals. While enabled, two listeners are
 * registered on this gameObject: one hands back the GameObject itself, and the other fills three
 * ints through GetBadHealthStats. OnDisable removes both, using the same names and signatures.
 */
using UnityEngine;

/// <summary>
/// Health Stats Bad - Coders get to cover both positive and negative cases in the lesson.  
/// From an Interfaces perspective, this class has all of the same issues as HealthStatsGoods.cs
/// From an SRP perspective, this class should be separated from PopulationCounter.cs (see remarks in that file)
/// </summary>
public class HealthStatsBad : PopulationCounter
{
  #region Fields
  // NO Comments.  PopulationCounter.cs defines all of the logic class, the remaining defines created and destroyed counts.
  private int m_BadPopulationCreatedCount;
  /// <summary>
  /// Tracked apart from m_PopulationCount, so it only ever rises, even when the inherited count
  /// goes back down.
  /// </summary>
  private int m_BadPopulationDestroyedCount;
  #endregion /Fields

  #region Unity Methods

  #region Construction
  public HealthStatsBad()
  {
  }

  // NO Comments.  PopulationCounter.cs defines all of the logic (how those methods are listed in the Unity API)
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
    // The message name and the generic type argument must match what a requester broadcasts, or
    // the two sides never meet.
    Messenger<GameObject>.AddListener(gameObject, "GetHealthStatsBadGameObject", OnGetHealthStatsBadGameObject);
    // The three ints are, in order: current population, created total and destroyed total, the
    // same order GetBadHealthStats fills them.
    Messenger<int, int, int>.AddListener(gameObject, "GetBadHealthStats", OnGetBadHealthStats);
  }

  // NO Comments.  PopulationCounter.cs defines all of the logic (how those methods are listed in the Unity API)
  public override void OnDisable()
  {
    base.OnDisable();
    // Removal uses the same name, type arguments and handler as OnEnable, so each enable and
    // disable pair leaves nothing registered.
    Messenger<GameObject>.RemoveListener(gameObject, "GetHealthStatsBadGameObject", OnGetHealthStatsBadGameObject);
    Messenger<int, int, int>.RemoveListener(gameObject, "GetBadHealthStats", OnGetBadHealthStats);
  }
  #endregion /Construction
  #endregion /Unity Methods

  #region Event Handlers
  // NO Comments.  PopulationCounter.cs defines all of the logic.
  protected override void OnPopulationCountChanged(int CountDelta)
  {
    base.OnPopulationCountChanged (CountDelta);
  }

  protected override void OnPopulationSpawnableSpawned()
  {
    base.OnPopulationSpawnableSpawned();
    // Runs after the base handler. For example, three spawns and then one destroy leave created at
    // 3 and destroyed at 1.
    m_BadPopulationCreatedCount++; // Count each member created for the bad population
  }

  // NO Comments.  PopulationCounter.cs defines all of the logic.
  protected override void OnPopulationSpawnableDestroyed()
  {
    base.OnPopulationSpawnableDestroyed();
    // Counts every destroy event the base class reports, with no floor or check against the
    // created total.
    m_BadPopulationDestroyedCount++; // Inject the count
  }
  #endregion /Event Handlers

  #region Messenger Event Callbacks

  /// <summary>
  /// On Get Health Stats Bad object.
  /// Typically during the lesson, the Instructor will start off with "good" communication social fences.  
  /// That is, we're not going to pass the object *ENTIRELY* except in limited special cases.  
  /// I start off slowly - getting coders used to specifying what information will be passed using Messenger - as opposed to brute force. 
  /// </summary>
  /// <param name="HealthStatsBadGameObject">Health Stats bad game object.</param>
  private void OnGetHealthStatsBadGameObject(ref GameObject HealthStatsBadGameObject)
  {
    // Assigns through ref, so the broadcaster's own variable ends up holding this object.
    HealthStatsBadGameObject = gameObject;
  }

  /// <summary>
  /// On Get Bad Health Stats.
  /// Slightly better NO? still needs some work, but organized slightly better than a straight "have at it" request...
  /// </summary>
  /// <param name="BadPopulationCount">Bad population count.</param>
  /// <param name="BadPopulationCreatedCount">Bad population created count.</param>
  /// <param name="BadPopulationDestroyedCount">Bad population destroyed count.</param>
  private void OnGetBadHealthStats(ref int BadPopulationCount, ref int BadPopulationCreatedCount, ref int BadPopulationDestroyedCount)
  {
    // A ref argument may be passed on as out, and GetBadHealthStats must assign all three, so the
    // requester's earlier values are always overwritten.
    GetBadHealthStats (out BadPopulationCount, out BadPopulationCreatedCount, out BadPopulationDestroyedCount);
  }

  /// <summary>
  /// Gets the bad coat statistics.
  /// Now I separate the method that provides the work to access the PCounter, and CreatedCount on the basis 
  /// that I'm an organized coder, and someday maybe I *won't* want to implement this as a Broadcast/Listen method 
  /// and instead, that I would call this work from elsewhere (Including the lessons standard algorithms for an Automation engine). 
  /// By doing this work separately, I don't break the automation engine, and I keep my code more loosely coupled.
  /// </summary>
  /// <param name="BadPopulationCount">Bad population count.</param>
  /// <param name="BadPopulationCreatedCount">Bad population created count.</param>
  /// <param name="BadPopulationDestroyedCount">Bad population destroyed count.</param>
  private void GetBadHealthStats(out int BadPopulationCount, out int BadPopulationCreatedCount, out int BadPopulationDestroyedCount)
  {
    // m_PopulationCount is inherited from PopulationCounter, and this class never changes it.
    BadPopulationCount = m_PopulationCount;
    BadPopulationCreatedCount = m_BadPopulationCreatedCount;
    BadPopulationDestroyedCount = m_BadPopulationDestroyedCount;
  }
  #endregion /Messenger Event Callbacks
}
