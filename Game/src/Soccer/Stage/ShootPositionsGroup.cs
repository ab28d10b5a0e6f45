using System.Collections.Generic;
using UnityEngine;

namespace Soccer.Stage
{
    // The kick-off spots of one distance and game type, as a circular list ordered by index.
    // The scene object is tagged "ShotStartPositions" + the distance (Near, Mid, Far).
    public class ShootPositionsGroup : MonoBehaviour
    {
        public GameplayManager.GameType gameType = GameplayManager.GameType.Default;
        ShootPosition first;
        ShootPosition last;

        public ShootPosition head
        {
            get { if (first == null) Link(); return first; }
            set { first = value; }
        }

        public ShootPosition tail
        {
            get { if (last == null) Link(); return last; }
            set { last = value; }
        }

        public void Link()
        {
            var list = new List<ShootPosition>(GetComponentsInChildren<ShootPosition>(true));
            if (list.Count == 0)
                return;
            list.Sort((a, b) => a.index.CompareTo(b.index));
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].next = list[(i + 1) % list.Count];
                list[i].prev = list[(i + list.Count - 1) % list.Count];
            }
            first = list[0];
            last = list[list.Count - 1];
        }
    }
}
