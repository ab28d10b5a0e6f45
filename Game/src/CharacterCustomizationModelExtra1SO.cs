using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extra data of a customization item's model, named after the item's tag like the model.
/// </summary>
public class CharacterCustomizationModelExtra1SO : ScriptableObject
{
    public List<string> temporaryObjects;
}
