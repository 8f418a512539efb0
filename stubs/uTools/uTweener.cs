// Stand-in for the uTools tween components (uTweener, uTween<T>, PlayDirection, LoopStyle, EaseType,
// uButtonScale): a tween component does nothing until Play; then, after its delay, its position moves
// from 0 to 1 (Forward) or from 1 to 0 (Reverse) over duration seconds of simulated time, applying
// from/to at that position each frame (linear: easeType is kept but not shaped). Once stops at the end,
// PingPong turns back at each end. Reset puts the position back to 0.
using UnityEngine;

namespace uTools
{
    public enum PlayDirection { Forward, Reverse }

    public enum LoopStyle { Once, PingPong }

    public enum EaseType { easeOutBack, punch, spring }

    public abstract class uTweener : MonoBehaviour
    {
        public float delay;
        public float duration = 1f;
        public EaseType easeType;
        public LoopStyle loopStyle;

        private float factor;
        private float wait;
        private int direction = 1;
        private bool playing;

        public void Play()
        {
            Play(PlayDirection.Forward);
        }

        public void Play(PlayDirection dir)
        {
            direction = dir == PlayDirection.Forward ? 1 : -1;
            wait = delay;
            playing = true;
            enabled = true;
        }

        public void Reset()
        {
            factor = 0f;
            wait = delay;
        }

        void Update()
        {
            if (!playing) return;
            if (wait > 0f)
            {
                wait -= Time.deltaTime;
                return;
            }
            factor += duration > 0f ? direction * Time.deltaTime / duration : direction;
            if (factor > 1f || factor < 0f)
            {
                factor = factor > 1f ? 1f : 0f;
                if (loopStyle == LoopStyle.PingPong) direction = -direction;
                else playing = false;
            }
            Apply(factor);
        }

        protected abstract void Apply(float factor);
    }

    public abstract class uTween<T> : uTweener
    {
        public T from;
        public T to;
    }

    // Scales the button while pressed in the plug-in; the game only turns it on and off.
    public class uButtonScale : MonoBehaviour
    {
    }
}
