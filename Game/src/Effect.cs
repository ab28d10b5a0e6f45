/*
 * Inspector-editable settings for one effect prefab: caching, lifetime and preloading.
 */
using UnityEngine;

[System.Serializable]
public class Effect
{
	public GameObject EffectPrefab;
	public bool IsCached;			
	public float Lifetime;			
	public bool Preload;	
}
