/*
 * Component holding only inspector inputs: a template model, plus name characters, textures and
 * sprites to substitute.
 */
using UnityEngine;

public class ItemModelGenerator : MonoBehaviour {
  public CharacterCustomizationModelSO templateModel;
  public string nameCharsToBeReplaced;
  public string[] nameCharsToUse;
  public Texture[] nameCharsToUseFromTextureNames;
  public Texture textureToBeReplaced;
  public Texture[] texturesToUse;
  public Sprite[] guiSpriteToSet;
}
