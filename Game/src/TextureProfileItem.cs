/*
 * List-entry component holding an image, name and description text, with a link back to its
 * profiler.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextureProfileItem : MonoBehaviour
{
	public RawImage RawImage;
	public Text Name;
	public Text Descr;
	public TextureMemoryProfiler myProfiler;

	public void Signal_OnTap()
	{
		return;
	}
}
