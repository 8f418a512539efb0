// Stand-in for the Spine runtime (Spine, Spine.Unity, Spine.Unity.Modules) as the story scene uses it: a
// SkeletonAnimation plays one animation of a fixed length and raises AnimationState.Complete each time it
// completes; its skeleton has no slots unless given; AttachUnitySprite records the sprite for the slot.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class SlotData
    {
        public string name;
    }

    public class Slot
    {
        public SlotData Data { get; } = new SlotData();
    }

    public class Skeleton
    {
        public List<Slot> slots = new List<Slot>();
        internal readonly Dictionary<string, Sprite> attachments = new Dictionary<string, Sprite>();
    }

    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event CompleteDelegate Complete;

        internal void RaiseComplete(int loopCount)
        {
            if (Complete != null) Complete(this, 0, loopCount);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        // Seconds of the one animation track.
        const float AnimationLength = 1f;

        public AnimationState state = new AnimationState();
        private float time;
        private int loops;

        void Update()
        {
            time += Time.deltaTime;
            if (time < AnimationLength) return;
            time -= AnimationLength;
            state.RaiseComplete(++loops);
        }
    }
}

namespace Spine.Unity.Modules
{
    public static class SpriteAttachmentExtensions
    {
        public static void AttachUnitySprite(this Skeleton skeleton, string slotName, Sprite sprite, string shaderName)
        {
            skeleton.attachments[slotName] = sprite;
        }
    }
}
