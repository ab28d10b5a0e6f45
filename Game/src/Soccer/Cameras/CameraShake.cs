/*
 * Adds a fading Perlin-noise offset to the object's local position for a set time after
 * RandomShake. Each LateUpdate first removes the previous frame's offset, so shakes never pile up
 * and other movement of the object is kept.
 */
using UnityEngine;

namespace Soccer.Cameras
{
    public class CameraShake : MonoBehaviour
    {
        float amplitude;
        float frequency;
        float duration;
        float elapsed;
        Vector3 offset;

        public bool IsShaking { get { return elapsed < duration; } }

        public void RandomShake(float amplitude, float frequency, float duration)
        {
            this.amplitude = amplitude;
            this.frequency = frequency;
            this.duration = duration;
            elapsed = 0f;
        }

        void LateUpdate()
        {
            transform.localPosition -= offset;
            offset = Vector3.zero;
            if (!IsShaking)
                return;
            elapsed += Time.deltaTime;
            // fade falls linearly from 1 to 0 over the duration, so the shake dies out smoothly.
            float fade = 1f - Mathf.Clamp01(elapsed / duration);
            float t = elapsed * frequency;
            offset = new Vector3(Mathf.PerlinNoise(t, 0f) - 0.5f, Mathf.PerlinNoise(0f, t) - 0.5f, 0f) * 2f * amplitude * fade;
            transform.localPosition += offset;
        }
    }
}
