using UnityEngine;

/// <summary>
/// Recolours particle systems authored in a chroma-key colour.
/// </summary>
public static class ParticleSystemColorizer
{
    /// <summary>
    /// The system and its children whose start colour is the chroma key take the new colour,
    /// keeping their own alpha.
    /// </summary>
    public static void ReplaceChromakey(ref ParticleSystem particles, Color chromakey, Color color)
    {
        if (particles == null)
        {
            return;
        }
        foreach (ParticleSystem system in particles.GetComponentsInChildren<ParticleSystem>(true))
        {
            ParticleSystem.MainModule main = system.main;
            Color current = main.startColor.color;
            if (Mathf.Approximately(current.r, chromakey.r) && Mathf.Approximately(current.g, chromakey.g) && Mathf.Approximately(current.b, chromakey.b))
            {
                main.startColor = new Color(color.r, color.g, color.b, current.a);
            }
        }
    }
}
