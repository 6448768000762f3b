/*
 * A swarm item that keeps a list of the attackers currently targeting it and passes events on to
 * them. Attackers add and remove themselves through AddAttacker and RemoveAttacker. When this
 * object coats a wall, each attacker is told about the new coating. When the item is deactivated,
 * each attacker is told it was destroyed and the list is emptied. The list is also cleared on
 * activation, so a reused item starts with no attackers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A class that holds the data relevant to a victim in the game.
/// </summary>
[RequireComponent(typeof(PrefabPointer))]
[RequireComponent(typeof(HitPoints))]
public class Victim : EndGamesSwarmItemBase
{
    private PrefabPointer       m_PrefabPointer = null;
    private HitPoints           m_HitPoints     = null;

    /// <summary>
    /// The list allows duplicates: Add does not check for them, and Remove takes out only the first
    /// match.
    /// </summary>
    private List<Attacker>      m_CurrentAttackers = new List<Attacker>();

    ////////////////////////////////////////////////////////////////////////
    // Functions
    ////////////////////////////////////////////////////////////////////////

    public override void Awake()
    {
        base.Awake();

        // Called early so that the cached components are ready before other objects ask for them.
        GetPrefabPointer();
        GetHitPoints();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Fetches the component on first use and returns the cached one after that.
    /// </summary>
    public PrefabPointer GetPrefabPointer()
    {
        if ( null == m_PrefabPointer )
        {
            m_PrefabPointer = gameObject.GetComponent<PrefabPointer>();
        }

        return m_PrefabPointer;
    }
    
    public HitPoints GetHitPoints()
    {
        if ( null == m_HitPoints )
        {
            m_HitPoints = gameObject.GetComponent<HitPoints>();
        }

        return m_HitPoints;
    }

    public void AddAttacker( Attacker TheAttacker )
    {
        m_CurrentAttackers.Add( TheAttacker );
    }

    public void RemoveAttacker( Attacker TheAttacker )
    {
        m_CurrentAttackers.Remove( TheAttacker );
    }

    public void OnCoatingWall( GameObject CoatingGameObject )
    {
        // Iterating from the end lets an attacker remove itself from the list during its callback
        // without another attacker being skipped.
        for ( int AttackerIndex = m_CurrentAttackers.Count - 1 ; AttackerIndex >= 0 ; -- AttackerIndex )
        {
            m_CurrentAttackers[ AttackerIndex ].OnVictimCoatingWall( CoatingGameObject );
        }
    }

    public override void OnSwarmItemActivated()
    {
        base.OnSwarmItemActivated();

        // Clears any attackers left over from an earlier use of this pooled item.
        m_CurrentAttackers.Clear();
    }

    public override void OnSwarmItemPostActivated()
    {
        base.OnSwarmItemPostActivated();
    }

    public override void OnSwarmItemDeactivated()
    {
        base.OnSwarmItemDeactivated();

        // Every attacker is notified before the list is cleared. The reverse loop allows removal
        // during the callbacks.
        for ( int AttackerIndex = m_CurrentAttackers.Count - 1 ; AttackerIndex >= 0 ; -- AttackerIndex )
        {
            m_CurrentAttackers[ AttackerIndex ].OnVictimDestroyed();
        }

        m_CurrentAttackers.Clear();
    }

    protected override void RegisterMessageHandlers( bool DoRegister )
    {
        base.RegisterMessageHandlers( DoRegister );
    }
}
