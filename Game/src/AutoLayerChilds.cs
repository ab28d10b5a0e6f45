/*
 * Recursively copies this object's layer onto every descendant, depth-first, when AutoLayer is
 * called.
 */
using UnityEngine;

public class AutoLayerChilds : MonoBehaviour {

	public void AutoLayer()
	{
		int layer = this.gameObject.layer;
		ChangeLayer(this.transform, layer);
	}
	
	void ChangeLayer(Transform baseTrans, int layer)
	{
		baseTrans.gameObject.layer = layer;
		for(int i = 0; i < baseTrans.childCount; i++)
		{
			ChangeLayer(baseTrans.GetChild(i), layer);
		}
	}
}
