// Stand-in for the uTools tween components that the game uses: each sets one property of its own
// GameObject from the value between from and to (see uTweener.cs for the timing).
using UnityEngine;
using UnityEngine.UI;

namespace uTools
{
    public class uTweenScale : uTween<Vector3>
    {
        protected override void Apply(float f) { transform.localScale = from + (to - from) * f; }
    }

    public class uTweenPosition : uTween<Vector3>
    {
        protected override void Apply(float f) { transform.localPosition = from + (to - from) * f; }
    }

    // Euler angles in degrees.
    public class uTweenRotation : uTween<Vector3>
    {
        protected override void Apply(float f) { transform.localRotation = Quaternion.Euler(from + (to - from) * f); }
    }

    // Alpha of the Graphic (Image, Text...) on this object; starts opaque.
    public class uTweenAlpha : uTween<float>
    {
        public uTweenAlpha() { from = 1f; }

        protected override void Apply(float f)
        {
            foreach (var graphic in GetComponents<Graphic>())
            {
                Color c = graphic.color;
                c.a = from + (to - from) * f;
                graphic.color = c;
            }
        }
    }

    public class uTweenSlider : uTween<float>
    {
        protected override void Apply(float f) { GetComponent<Slider>().value = from + (to - from) * f; }
    }

    // Shows the value as a whole number.
    public class uTweenText : uTween<float>
    {
        protected override void Apply(float f) { GetComponent<Text>().text = ((int)(from + (to - from) * f)).ToString(); }
    }
}
