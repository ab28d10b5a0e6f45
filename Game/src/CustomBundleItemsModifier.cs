/*
 * When a model's lowercased name is a key in the static weatherAffectedOldItems map, every
 * appearance of the model is marked weather-affected and given the mapped value as its default
 * weather category. Appearances of its related model specs get the same values. A model with no
 * appearances gets one new untinted, weather-affected appearance. While the map is null or the
 * name is absent, nothing changes.
 */
using System.Collections.Generic;

public class CustomBundleItemsModifier 
{
	/// <summary>
	/// Keys are compared against the lowercased model name, so a key containing uppercase letters
	/// never matches.
	/// </summary>
	public static Dictionary<string, string> weatherAffectedOldItems = null;
	
	public static void ModifyCustomizationItemModel(CharacterCustomizationModelSO characterCustomizationModel)
	{
		if(weatherAffectedOldItems != null && weatherAffectedOldItems.ContainsKey(characterCustomizationModel.name.ToLower()))
		{			
			if(characterCustomizationModel.AppearancesList != null)
			{
				for(int j = 0; j < characterCustomizationModel.AppearancesList.Count; j++)
				{
					characterCustomizationModel.AppearancesList[j].weatherAffected = true;
					characterCustomizationModel.AppearancesList[j].defaultWeatherVariationsCategory = weatherAffectedOldItems[characterCustomizationModel.name.ToLower()];
				}
			}else
			{
				characterCustomizationModel.AppearancesList = new List<CharacterCustomizationModelSO.Appearance>();
			}
			
			// This branch runs both for a null list, which was just replaced by an empty one, and
			// for an existing list that is empty.
			if(characterCustomizationModel.AppearancesList.Count == 0)
			{
				CharacterCustomizationModelSO.Appearance appearance = new CharacterCustomizationModelSO.Appearance();
				
				appearance.setTint = false;
				appearance.weatherAffected = true;
				appearance.defaultWeatherVariationsCategory = weatherAffectedOldItems[characterCustomizationModel.name.ToLower()];
				
				characterCustomizationModel.AppearancesList.Add(appearance);
			}
			
			if(characterCustomizationModel.RelatedModelSpecsList != null)
			{
				for(int i = 0; i < characterCustomizationModel.RelatedModelSpecsList.Count; i++)
				{
					if(characterCustomizationModel.RelatedModelSpecsList[i].AppearancesList != null)
					{
						for(int j = 0; j < characterCustomizationModel.RelatedModelSpecsList[i].AppearancesList.Count; j++)
						{
							characterCustomizationModel.RelatedModelSpecsList[i].AppearancesList[j].weatherAffected = true;
							characterCustomizationModel.RelatedModelSpecsList[i].AppearancesList[j].defaultWeatherVariationsCategory = weatherAffectedOldItems[characterCustomizationModel.name.ToLower()];
						}
					}
				}
			}
		} 
	}

}
