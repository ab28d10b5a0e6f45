using UnityEngine;

public class MipMapBiasSlider : MonoBehaviour {

    public Texture texture;

    public float MipMapBias;
    private float oldMipMapBias;

    // Use this for initialization
    void Awake()
    {

    }
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Writes the texture only when the value changes; the old value starts at 0, so a zero
        // bias is never written at start.
        if (MipMapBias != oldMipMapBias)
        {
            texture.mipMapBias = MipMapBias;
            oldMipMapBias = MipMapBias;
        }

    }
}
