using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the joints of a character's skeleton that accessories hang from, and instantiates the
/// accessories under them.
/// </summary>
public class JointParentSetter : MonoBehaviour
{
    public List<Transform> joints = new List<Transform>();

    private readonly List<AttachableMesh> attachedMeshes = new List<AttachableMesh>();

    /// <summary>
    /// Each prefab is instantiated and attached to its joint; an instance that finds no joint is
    /// destroyed.
    /// </summary>
    public void InstantiateAndAttachChildren(List<AttachableMesh> meshes)
    {
        List<Transform> possibleParents = joints.Count > 0 ? joints : new List<Transform> { transform };
        for (int i = 0; i < meshes.Count; i++)
        {
            if (meshes[i] == null)
            {
                continue;
            }
            AttachableMesh instance = Instantiate(meshes[i]);
            instance.name = meshes[i].name;
            if (instance.Attach(possibleParents))
            {
                attachedMeshes.Add(instance);
            }
            else
            {
                Destroy(instance.gameObject);
            }
        }
    }

    public List<AttachableMesh> GetAttachedMeshes()
    {
        return attachedMeshes;
    }
}
