/*
 * Animates a texture atlas by scaling the renderer's material down to one tile and moving its
 * offset. Play picks a named Sequence and a FillBehaviour. Update turns the elapsed time into a
 * step within that sequence, and SetTile turns the absolute tile index into a UV scale and offset.
 * Pause only stops Update and resets nothing, so a later Play() resumes from the same elapsed
 * time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays named sequences of tiles from a texture sheet by moving the material's UV offset, one
/// tile per frame step.
/// </summary>
public class UVTileSequencerControllable : MonoBehaviour
{
    /// <summary>
    /// What the sequence leaves on screen when it ends: the last tile, the first tile again, or a
    /// new round from the start.
    /// </summary>
    public enum FillBehaviour
    {
        KeepLastTile,
        BackToFirstTile,
        Loop
    }

    [System.Serializable]
    public class Sequence
    {
        public string name;
        public int firstTile;
        public int tileCount = 1;
        public float framesPerSecond = 12f;
    }

    public int columns = 1;
    public int rows = 1;
    public string textureName = "_MainTex";
    public List<Sequence> sequences = new List<Sequence>();

    private Renderer myRenderer;
    private Sequence current;
    private FillBehaviour currentFill;
    private float elapsed;
    private bool playing;

    public int CurrentTile { get; private set; }
    public bool IsPlaying { get { return playing; } }

    private void Awake()
    {
        myRenderer = GetComponent<Renderer>();
    }

    public void Play()
    {
        // With no sequence chosen yet, this starts the first one looping. It sets no tile, so the
        // first frame appears on the next Update.
        if (current == null && sequences.Count > 0)
        {
            current = sequences[0];
            currentFill = FillBehaviour.Loop;
            elapsed = 0f;
        }
        playing = current != null;
    }

    public void Play(string sequenceName, FillBehaviour fillBehaviour, bool restartIfPlaying)
    {
        Sequence sequence = sequences.Find(s => s.name == sequenceName);
        if (sequence == null)
        {
            return;
        }
        // Asking again for the sequence already playing only swaps the fill and keeps its timing,
        // unless restartIfPlaying is true.
        if (sequence == current && playing && !restartIfPlaying)
        {
            currentFill = fillBehaviour;
            return;
        }
        current = sequence;
        currentFill = fillBehaviour;
        elapsed = 0f;
        playing = true;
        SetTile(sequence.firstTile);
    }

    public void Pause()
    {
        playing = false;
    }

    private void Update()
    {
        if (!playing || current == null)
        {
            return;
        }
        elapsed += Time.deltaTime;
        // Example: at 12 frames per second, 0.5 s gives step 6. With tileCount 4, Loop wraps it to
        // 2. KeepLastTile shows 3 and BackToFirstTile shows 0, and both of these stop playback.
        int step = Mathf.FloorToInt(elapsed * current.framesPerSecond);
        // A tileCount below 1 counts as 1, which also keeps the modulo from dividing by zero.
        int count = Mathf.Max(current.tileCount, 1);
        if (step >= count)
        {
            if (currentFill == FillBehaviour.Loop)
            {
                step %= count;
            }
            else
            {
                playing = false;
                step = currentFill == FillBehaviour.KeepLastTile ? count - 1 : 0;
            }
        }
        SetTile(current.firstTile + step);
    }

    private void SetTile(int tile)
    {
        CurrentTile = tile;
        if (myRenderer == null || myRenderer.material == null)
        {
            return;
        }
        // Grid sizes of zero or less count as 1, so the division and modulo below stay defined.
        int cols = Mathf.Max(columns, 1);
        int rws = Mathf.Max(rows, 1);
        Vector2 scale = new Vector2(1f / cols, 1f / rws);
        // Tiles run left to right, top row first, because V is measured from the bottom. Example:
        // with 4 columns and 2 rows, tile 5 gives scale (0.25, 0.5), column 1 and row 1, so the
        // offset is (0.25, 0).
        Vector2 offset = new Vector2((tile % cols) * scale.x, 1f - scale.y - (tile / cols % rws) * scale.y);
        // Renderer.material gives this renderer its own material copy, so other objects that share
        // the material are not animated.
        myRenderer.material.SetTextureScale(textureName, scale);
        myRenderer.material.SetTextureOffset(textureName, offset);
    }
}
