using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The accessory prefabs a bundle brings, each under the name of the object it stands for.
/// </summary>
public class AttachableMeshesListSO : ScriptableObject
{
    public class AttachableMeshEntry
    {
        public string gameObjectName;
        public AttachableMesh prefab;
    }

    public List<AttachableMeshEntry> AttachableMeshesList = new List<AttachableMeshEntry>();
}
