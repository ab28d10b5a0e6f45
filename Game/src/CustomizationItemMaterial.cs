/*
 * Plain data for an item's material: a material with a named texture and a colour, plus a second
 * material, texture, rectangle and colour parameter for a blit.
 */
using UnityEngine;

//-----------------------------------------------------------------------------------------------------------------------
public class CustomizationItemMaterial
{
	public Material materialReference;
	public string materialTextureName;
	public Texture textureReference; //may not always be valid

	public Color color;

	public Material blitMaterialReference;
	public Texture blitTextureReference;
	public Rect blitRect;
	public string blitColorParameterName;
	public Color blitColor;

	//-----------------------------------------------------------------------------------------------------------------------
}
