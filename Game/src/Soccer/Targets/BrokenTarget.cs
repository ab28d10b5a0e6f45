/*
 * Plays every particle system under the object, including inactive ones, when a target breaks.
 * PreloadParticles starts each system and stops it at once without showing it.
 */
using UnityEngine;

namespace Soccer.Targets
{
    // The shattering pieces shown where a target was hit.
    public class BrokenTarget : MonoBehaviour
    {
        public void PreloadParticles()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.Play();
                ps.Stop();
            }
        }

        public void Break()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
                ps.Play();
        }
    }
}
