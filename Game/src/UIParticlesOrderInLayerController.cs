/*
 * While the main particle system plays and UIRoot's maximum allowed sorting order is above the
 * main renderer's original order, every renderer under this object is set to order 0. The stored
 * orders come back once that maximum drops to it or below. defaultSituation records which set is
 * applied, so each switch is made once. Orders are captured in Start only.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIParticlesOrderInLayerController : MonoBehaviour
{
	/// <summary>
	/// GetComponentsInChildren includes this object, so the main system is stored too; each entry
	/// needs a Renderer.
	/// </summary>
	private Dictionary<ParticleSystem, int> OrderInLayerBackup;

	private ParticleSystem mainParticleSystem;

	private int refLayer;

	private bool defaultSituation = true;

	private void Start()
	{
		mainParticleSystem = GetComponent<ParticleSystem>();
		OrderInLayerBackup = new Dictionary<ParticleSystem, int>();
		ParticleSystem[] componentsInChildren = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			OrderInLayerBackup.Add(componentsInChildren[i], componentsInChildren[i].GetComponent<Renderer>().sortingOrder);
		}
		defaultSituation = true;
		refLayer = mainParticleSystem.GetComponent<Renderer>().sortingOrder;
	}

	private void Update()
	{
		if (!mainParticleSystem.isPlaying)
		{
			return;
		}
		if (UIRoot.Instance.MaxParticlesOrderInLayerAllowed > refLayer && defaultSituation)
		{
			foreach (KeyValuePair<ParticleSystem, int> item in OrderInLayerBackup)
			{
				item.Key.GetComponent<Renderer>().sortingOrder = 0;
			}
			defaultSituation = false;
		}
		else if (UIRoot.Instance.MaxParticlesOrderInLayerAllowed <= refLayer && !defaultSituation)
		{
			foreach (KeyValuePair<ParticleSystem, int> item2 in OrderInLayerBackup)
			{
				item2.Key.GetComponent<Renderer>().sortingOrder = item2.Value;
			}
			defaultSituation = true;
		}
	}
}
