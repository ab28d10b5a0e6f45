/*
 * Shows the kick effects once a shot starts, after an optional delay, and turns the trail off
 * again on Stop; Playing reflects which of the two ran last.
 */
using System.Collections;
using UnityEngine;

namespace Soccer.Ball
{
    // The ball's kick effects: the trail and the particles of the bonuses.
    public class BallEffects : MonoBehaviour
    {
        public ParticleSystem kickParticles;
        public TrailRenderer trail;

        public bool Playing { get; private set; }

        public IEnumerator OnShot(BallPhysics ball, float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);
            Playing = true;
            if (kickParticles != null)
                kickParticles.Play();
            if (trail != null)
                trail.enabled = true;
        }

        /// <summary>
        /// Only the trail and Playing are reset here; the kick particles are left as they are.
        /// </summary>
        public void Stop()
        {
            Playing = false;
            if (trail != null)
                trail.enabled = false;
        }
    }
}
