// Stand-in for DOTween's DG.Tweening.ShortcutExtensions on Transform: the shortcuts the game calls, each a
// tween of one transform property (see Tween.cs for how tweens run).
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Float(Transform target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration)
        {
            // The interpolation is plainly linear for every shortcut, while DOTween eases with
            // OutQuad unless another default ease is set.
            return new TweenerCore<float>(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        private static Tweener Vector(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
        {
            return new TweenerCore<Vector3>(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }

        /// <summary>
        /// DOTween's DOMove, DOLocalMoveX and DOLocalMoveY also take an optional snapping flag;
        /// these take none.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        // Euler angles are read back in [0, 360), so the start is taken as the nearest equal angle to the end.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DOLocalRotate takes an optional RotateMode; there is none here, so only
            // its default shortest-way turn is imitated.
            return Vector(target, () => Near(target.localEulerAngles, endValue), v => target.localEulerAngles = v, endValue, duration);
        }

        private static Vector3 Near(Vector3 from, Vector3 to)
        {
            return new Vector3(Near(from.x, to.x), Near(from.y, to.y), Near(from.z, to.z));
        }

        private static float Near(float from, float to)
        {
            return to + ((from - to) % 360f + 540f) % 360f - 180f;
        }
    }
}
