using System;
using UnityEngine;

namespace Soccer.Goalkeeper
{
    // A dive of the goalkeeper: its animator state and the places, frame by frame, where his
    // hands can stop the ball.
    [Serializable]
    public class GoalkeeperAnimation
    {
        [Serializable]
        public class Hitbox
        {
            // Frame (at 60 per second, animation speed 1) at which the hands are there.
            public int frame;
            // Where the hands are then, in the goal plane, from the keeper's feet: x to his right,
            // y up.
            public Vector2 position;
            public float radius = 0.3f;
        }

        public string name;
        public string mirroredName;
        public float duration = 1.2f;
        public float minSpeed = 0.6f;
        public float maxSpeed = 1.6f;
        public Hitbox[] hitboxes = new Hitbox[0];

        public int nameHash { get; private set; }
        public int nameHashMirrored { get; private set; }

        public GoalkeeperAnimation()
        {
        }

        public GoalkeeperAnimation(string name, float duration, params Hitbox[] hitboxes)
        {
            this.name = name;
            this.duration = duration;
            this.hitboxes = hitboxes;
        }

        public void Initialize(Animator animator)
        {
            nameHash = Animator.StringToHash(name ?? string.Empty);
            nameHashMirrored = Animator.StringToHash(string.IsNullOrEmpty(mirroredName) ? (name ?? string.Empty) + "_Mirror" : mirroredName);
            if (animator != null && duration <= 0f)
                duration = 1f;
        }

        public static Hitbox MakeHitbox(int frame, float x, float y, float radius)
        {
            return new Hitbox { frame = frame, position = new Vector2(x, y), radius = radius };
        }
    }
}
