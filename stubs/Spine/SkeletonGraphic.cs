// Stand-in for spine-unity 3.x SkeletonGraphic: a UI Graphic that owns an AnimationState and a Skeleton and advances
// the state every frame; it renders nothing.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : Graphic
    {
        readonly AnimationState state = new AnimationState();
        readonly Skeleton skeleton = new Skeleton();

        public AnimationState AnimationState { get { return state; } }
        public Skeleton Skeleton { get { return skeleton; } }

        void Update()
        {
            // Only advances the state; spine-unity's SkeletonGraphic also applies the state to the
            // skeleton every frame.
            state.Update(Time.deltaTime);
        }
    }
}
