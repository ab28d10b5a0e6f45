/*
 * Reparents this object under one of a supplied list of transforms, then sets its local position,
 * rotation and scale from the serialized offsets. The offsets are applied after SetParent, so they
 * are relative to the new parent. Attach chooses the parent and AttachStep applies it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttachableMesh : MonoBehaviour {

	public string AccessoriesParentName;
	public Vector3 offsetPosition;
	public Vector3 offsetEulerAngles;
	public Vector3 localScale = Vector3.one;

	public bool Attach(List<Transform> possibleParents)
	{
		if(possibleParents == null || possibleParents.Count <= 0)
		{
			return false;
		}
		
		//if the place is not specified, fallback using the first parent
		if(string.IsNullOrEmpty(AccessoriesParentName))
		{
			for(int i = 0; i < possibleParents.Count; i++)
			{
				if(possibleParents[i] != null)
				{
				    AttachStep(possibleParents[i]);
					return true;
				}
			}			
		}else
		{
			for(int i = 0; i < possibleParents.Count; i++)
			{
				// The name match is exact and case-sensitive, and the first matching entry wins.
				if(possibleParents[i] != null && AccessoriesParentName.Equals(possibleParents[i].name))
				{
				    AttachStep(possibleParents[i]);
					return true;
				}
			}
		}
		// Returns false when no non-null entry qualifies, and the transform is left where it was.
		return false;
	}
        	
    private void AttachStep(Transform parent)
    {
        transform.SetParent(parent);
        transform.localPosition = offsetPosition;
        transform.localEulerAngles = offsetEulerAngles;
        transform.localScale = localScale;
    }
	
}
