/*
 * Pairs a slot id with its handler and records whether that handler has finished initializing.
 */
using UnityEngine;

[System.Serializable]
public class CustomizationHandlerSlot  {

	public int slotId;
	public CharacterCustomizationHandler customizationHandler;
	public bool handlerInitialized;
}
