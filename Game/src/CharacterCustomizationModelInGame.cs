/*
 * Holds the Unity objects that make up one customization model in the scene: a main object,
 * alternatives with conditions, and lists of related, needed, excluded, temporary and
 * material-sharing objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterCustomizationModelInGame {
  public class GameObjectsRelation {
    public bool conditionsAreInOR;
    public List<GameObject> conditions;
    public GameObject GO;
  }

  public GameObject GO;
  public List<GameObjectsRelation> alternativeGO;
  public List<GameObject> relatedGOs;
  public List<List<GameObject>> neededGOs;
  public List<List<GameObject>> excludedGOs;
  public List<GameObject> temporaryGOs;
  public List<GameObject> runtimeMaterialSharingGOs;
}
