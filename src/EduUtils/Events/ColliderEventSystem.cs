using UnityEngine;

namespace EduUtils.Events
{
    /// <summary>
    /// Reports the 2D physics contacts of this object: TriggerEntered when it enters a trigger,
    /// ColliderEntered when it hits a collider.
    /// </summary>
    public class ColliderEventSystem : MonoBehaviour
    {
        public delegate void ColliderDelegate(ColliderEventSystem eventTarget, Collider2D other);

        public event ColliderDelegate TriggerEntered;
        public event ColliderDelegate ColliderEntered;

        void OnTriggerEnter2D(Collider2D other)
        {
            TriggerEntered?.Invoke(this, other);
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            ColliderEntered?.Invoke(this, collision.collider);
        }
    }
}
