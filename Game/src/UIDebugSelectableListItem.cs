/*
 * Shows one entry of a debug list: a title plus either a sprite icon or a raw-texture icon, along
 * with the index and payload given to Setup. Setup hides both icons until SetImage or SetRawImage
 * picks one. A tap raises OnClick with that index and payload unless the item was set up as
 * non-interactable.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System;

public class UIDebugSelectableListItem : MonoBehaviour {

    public UnityEngine.UI.Image iconImage;
    public UnityEngine.UI.RawImage iconRawImage;
    public UnityEngine.UI.Text TitleText;

    private int idx;
    private object myData;
    private bool interactable;

    public class ClickEventArgs : EventArgs
    {
        public int idx;
        public object myData;
        public ClickEventArgs(int idx, object myData)
        {
            this.idx = idx;
            this.myData = myData;
        }
    }

    public event EventHandler<ClickEventArgs> OnClick;

    public void Setup(string name, int idx, object myData = null, bool interactable = true)
    {
        iconImage   .gameObject.SetActive(false);
        iconRawImage.gameObject.SetActive(false);

        TitleText.text = name;
        this.idx = idx;
        this.myData = myData;
        this.interactable = interactable;
    }

    public void SetImage(Sprite sprite)
    {
        // Any texture held by the raw icon is destroyed before switching to the sprite, so
        // textures passed to SetRawImage are owned by this item.
        if (iconRawImage.texture != null)
        {
            // Free memory
            Texture pTexture = iconRawImage.texture;
            iconRawImage.texture = null;
            GameObject.Destroy(pTexture);
        }

        iconImage   .gameObject.SetActive(true);
        iconRawImage.gameObject.SetActive(false);

        iconImage.sprite = sprite;    
        iconRawImage.texture = null;
    }

    public void SetRawImage(Texture texture)
    {
        // When the texture already shown is passed again, the destroy step is skipped; otherwise
        // the texture being reassigned would be destroyed.
        if (iconRawImage.texture != null && iconRawImage.texture != texture)
        {
            // Free memory
            Texture pTexture = iconRawImage.texture;
            iconRawImage.texture = null;
            GameObject.Destroy(pTexture);
        }

        iconImage   .gameObject.SetActive(false);
        iconRawImage.gameObject.SetActive(true);

        iconImage.sprite = null;
        iconRawImage.texture = texture;
    }

    public object GetData()
    {
        return myData;
    }

    //Call to select or deselect the menu element
    public void SetSelectedElement(bool selected) 	
    {
		if (selected) {
			TitleText.color = Color.white;
		}else{
			// Unselected entries use a dimmed grey at 0.75 with alpha 0.9.
			TitleText.color = new Color(0.75f, 0.75f, 0.75f, 0.9f);
		}
    }

    public void Signal_OnTap()
    {
        if(!interactable)
        {
            return;
        }
        // With no subscribers a tap does nothing; the event carries the index and data captured in
        // Setup.
        if (OnClick != null)
            OnClick(this, new ClickEventArgs(idx, myData));
    }

}
