/*
 * Remembers the box's start pose and reports each hit by an object carrying an
 * IBoxTakedownPlayableEntity. The box counts as knocked down once it is tilted more than 45
 * degrees, and ResetBox puts it back.
 */
using UnityEngine;

namespace Soccer.Ball
{
    // A box of the Box Takedown minigame. The boxes of the bottom row are the base.
    public class MinigameBox : MonoBehaviour
    {
        public bool isBase;
        public int points = 1;

        public bool IsBase { get { return isBase; } }
        public bool KnockedDown { get; private set; }

        Vector3 startPosition;
        Quaternion startRotation;
        bool hitOnce;

        void Awake()
        {
            startPosition = transform.position;
            startRotation = transform.rotation;
        }

        void OnCollisionEnter(Collision collision)
        {
            if (collision == null || collision.gameObject == null)
                return;
            var entity = collision.gameObject.GetComponent<IBoxTakedownPlayableEntity>();
            if (entity == null)
                return;
            // The last argument is true only for the first hit since the box was last reset.
            entity.OnBoxHit(collision, this, !hitOnce);
            hitOnce = true;
        }

        void Update()
        {
            // Once set, KnockedDown stays set until ResetBox, even if the box later rights itself.
            if (!KnockedDown && Vector3.Angle(transform.up, Vector3.up) > 45f)
                KnockedDown = true;
        }

        public void ResetBox()
        {
            transform.position = startPosition;
            transform.rotation = startRotation;
            KnockedDown = false;
            hitOnce = false;
        }
    }
}
