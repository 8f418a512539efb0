// Stand-in for Fie.Utility.Wiggler (shakes a transform for a while): the shake is not drawn; the wiggle
// runs its time out and leaves the transform where it was.
using UnityEngine;

namespace Fie.Utility
{
    public class Wiggler
    {
        private float remaining;

        public Wiggler(Transform target)
        {
        }

        public void Initialize(float time, int intensity, Vector3 scale)
        {
            remaining = time;
        }

        public void UpdateWiggler(float deltaTime)
        {
            if (remaining > 0f) remaining -= deltaTime;
        }
    }
}
