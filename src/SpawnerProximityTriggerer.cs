using UnityEngine;

/// <summary>
/// Represents a spawner proximity triggerer instance
/// </summary>
[RequireComponent (typeof(SphereCollider))]
public class SpawnerProximityTriggerer : MonoBehaviour
{
   /// <summary>
   /// <see cref="MonoBehaviour.Awake"/>
   /// </summary>
   public void Awake()
   {
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnEnable"/>
   /// </summary>
   public void OnEnable()
   {
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnDisable"/>
   /// </summary>
   public void OnDisable()
   {
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnTriggerEnter"/>
   /// </summary>
   public void OnTriggerEnter(Collider OtherCollider)
   {
      HandleCollision(true, OtherCollider.gameObject);
   }

   /// <summary>
   /// <see cref="MonoBehaviour.OnTriggerExit"/>
   /// </summary>
   public void OnTriggerExit(Collider OtherCollider)
   {
      HandleCollision(false, OtherCollider.gameObject);
   }

   /// <summary>
   /// Handles collisions
   /// </summary>
   /// <param name="Colliding"><see langword="true"/> if colliding; <see langword="false"/> if not colliding</param>
   /// <param name="CollidingGameObject">game object colliding with</param>
   private void HandleCollision(bool Colliding, GameObject CollidingGameObject)
   {
      if(Colliding)
      {
         Messenger.Broadcast(CollidingGameObject, "SpawnerProximityEntered");
      }
      else
      {
         Messenger.Broadcast(CollidingGameObject, "SpawnerProximityExited");
      }
   }
}
