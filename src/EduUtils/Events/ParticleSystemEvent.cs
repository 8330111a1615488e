/*
 * Start begins a coroutine that polls every frame until no ParticleSystem on this object or its
 * children, inactive ones included, is alive. It then calls Done, which raises ParticleSystemDone
 * once.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace EduUtils.Events
{
    /// <summary>
    /// Raises ParticleSystemDone once, when every particle system on this effect has played out.
    /// </summary>
    public class ParticleSystemEvent : MonoBehaviour
    {
        public delegate void ParticlySystemDoneDelegate(ParticleSystemEvent target);

        public event ParticlySystemDoneDelegate ParticleSystemDone;

        void Start()
        {
            StartCoroutine(WaitForParticles());
        }

        private IEnumerator WaitForParticles()
        {
            do
            {
                // Yielding before the first check gives at least one frame before any check is
                // made.
                yield return null;
            }
            while (GetComponentsInChildren<ParticleSystem>(true).Any(p => p.IsAlive()));

            Done();
        }

        /// <summary>
        /// Subclasses override this, as ParticleSystemCleaner does, by calling base and then
        /// destroying the object.
        /// </summary>
        protected virtual void Done()
        {
            ParticleSystemDone?.Invoke(this);
        }
    }
}
