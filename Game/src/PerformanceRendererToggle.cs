/*
 * Hides this object's renderers and stops its particle emission when the device performance mark
 * is at or below toggleMark, checking again each time the object is enabled.
 */
using UnityEngine;

public class PerformanceRendererToggle : MonoBehaviour {

    protected Renderer[] renderers;
    protected ParticleSystem[] particles;

    /// <summary>
    /// With the default of -1, only a mark of -1 or lower hides anything.
    /// </summary>
    public float toggleMark = -1;

    void OnEnable () {

        // Passing true includes inactive children, so they are switched as well.
        renderers = GetComponentsInChildren<Renderer>(true);
        particles = GetComponentsInChildren<ParticleSystem>(true);

        bool isPerformanceMarkTooLow = Manager<DevicePerformanceEvaluator>.Get().GetPerformanceMark() <= toggleMark;

        for(int i =0; i < renderers.Length; i++)
        {
            renderers[i].enabled = !isPerformanceMarkTooLow;
        }

        for (int i = 0; i < particles.Length; i++)
        {
            ParticleSystem.EmissionModule emission = particles[i].emission;
            emission.enabled = !isPerformanceMarkTooLow;
        }
    }
	
}
