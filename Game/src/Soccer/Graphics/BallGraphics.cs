/*
 * Swaps the renderer's material between a default one and a red or blue one, and records which
 * look is set in IsRed and IsRedBlue.
 */
using System.Collections;
using UnityEngine;

namespace Soccer.Graphics
{
    // The ball's look: its own material, or red/blue in the red-blue minigame.
    public class BallGraphics : MonoBehaviour
    {
        public Renderer ballRenderer;
        public Material defaultMaterial;
        public Material redMaterial;
        public Material blueMaterial;

        public bool IsRed { get; private set; }
        public bool IsRedBlue { get; private set; }

        /// <summary>
        /// When none is assigned, falls back to the first Renderer on this object or its children.
        /// </summary>
        Renderer Target { get { return ballRenderer != null ? ballRenderer : GetComponentInChildren<Renderer>(); } }

        /// <summary>
        /// IsRed keeps its last value, so only IsRedBlue tells whether it still applies.
        /// </summary>
        public void ResetMaterial()
        {
            IsRedBlue = false;
            Renderer r = Target;
            if (r != null && defaultMaterial != null)
                r.material = defaultMaterial;
        }

        public void SetRedAndBlueBall(bool red)
        {
            IsRedBlue = true;
            IsRed = red;
            Renderer r = Target;
            Material m = red ? redMaterial : blueMaterial;
            if (r != null && m != null)
                r.material = m;
        }

        public void SetRedAndBlueBallWithDelay(bool red, float delay)
        {
            // A zero or negative delay, or an inactive object, which cannot start a coroutine,
            // applies the colour at once.
            if (delay <= 0f || !gameObject.activeInHierarchy)
            {
                SetRedAndBlueBall(red);
                return;
            }
            // ResetMaterial does not stop this coroutine, so a change still pending lands after a
            // reset.
            StartCoroutine(SetLater(red, delay));
        }

        IEnumerator SetLater(bool red, float delay)
        {
            yield return new WaitForSeconds(delay);
            SetRedAndBlueBall(red);
        }
    }
}
