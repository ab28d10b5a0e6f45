using System;

namespace Soccer.Ball
{
    // Which axes of the ball's velocity survive a goalkeeper's push.
    [Serializable]
    public class UseBounceForce
    {
        public bool x = true;
        public bool y = true;
        public bool z = true;

        public UseBounceForce()
        {
        }

        public UseBounceForce(bool x, bool y, bool z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
