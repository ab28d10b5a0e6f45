/*
 * Unity component holding inspector references for a texture memory profiling UI: an item prefab,
 * a container, total-memory text and a detail panel. The three Signal handlers return immediately,
 * MinMemoryToBeInteresting starts at 0.5, and the nested TextureAndMemory class pairs a Texture
 * with a double memory figure.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextureMemoryProfiler : MonoBehaviour
{
	public TextureProfileItem TPIPrefab;
	public GameObject Slider;
	public Transform Container;
	public Text totalTextureMemoryText;
	public GameObject texturePanel;
	public Text texturePanelTitle;
	public RawImage texturePanelRawImage;
	public Text texturePanelDimensions;
	public Text texturePanelSize;
	public Transform texturePanelContent;
	public Text TextPrefab;
	public double MinMemoryToBeInteresting;

	public TextureMemoryProfiler()
	{
		this.MinMemoryToBeInteresting = 0.5;
		return;
	}

	public void Signal_Profile()
	{
		return;
	}

	public void Signal_Clear()
	{
		return;
	}

	public void Signal_OnTexturePanelClose()
	{
		return;
	}

	public class TextureAndMemory
	{
		public Texture texture;
		public double memory;

		public TextureAndMemory(Texture texture, double memory)
		{
			this.texture = texture;
			this.memory = memory;
			return;
		}
	}
}
