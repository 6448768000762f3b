/*
 * Turns trigger entry and exit on its sphere collider into "ProximityEntered" and
 * "ProximityExited" messages sent to the other object. It answers "GetProximityTriggerer" requests
 * with itself. It also tests whether a point lies within the collider's radius.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class ProximityTriggerer : MonoBehaviour
{
    private Transform       m_Transform;
    private SphereCollider  m_SphereCollider;
    private float           m_SphereColliderRadiusSquared;
 
    public void Awake()
    {
        m_Transform = gameObject.transform;
        m_SphereCollider = gameObject.GetComponent<SphereCollider>();
        // Cached once from the collider's local radius, so later radius changes and the
        // transform's scale are not reflected.
        m_SphereColliderRadiusSquared = m_SphereCollider.radius * m_SphereCollider.radius;
    }
    public void OnEnable()
    {
        Messenger<ProximityTriggerer>.AddListener(gameObject, "GetProximityTriggerer", OnGetProximityTriggerer);
    }
    public void OnDisable()
    {
        Messenger<ProximityTriggerer>.RemoveListener(gameObject, "GetProximityTriggerer", OnGetProximityTriggerer);
    }
    public void OnTriggerEnter(Collider OtherCollider)
    {
        HandleCollision(true, OtherCollider.gameObject);
    }
    public void OnTriggerExit(Collider OtherCollider)
    {
        HandleCollision(false, OtherCollider.gameObject);
    }
    public bool GetIsWithinProximity(Vector3 Position)
    {
        // Comparing squared lengths avoids a square root; with radius 2 the limit is 4, and a
        // point exactly 2 away counts as outside.
        return (Position - m_Transform.position).sqrMagnitude < m_SphereColliderRadiusSquared;
    }
    // message handling methods
    private void OnGetProximityTriggerer(ref ProximityTriggerer RetrievedProximityTriggerer)
    {
        RetrievedProximityTriggerer = this;
    }
    private void HandleCollision(bool Colliding, GameObject CollidingGameObject)
    {
        if (Colliding)
        {
            Messenger.Broadcast(CollidingGameObject, "ProximityEntered");
        }
        else
        {
            Messenger.Broadcast(CollidingGameObject, "ProximityExited");
        }
    }
}
