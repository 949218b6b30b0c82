// Stand-in for UnityEngine.AnimatorStateInfo: what an Animator reports about its current state.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float length)
        {
            this.length = length;
        }

        public float length { get; }
    }
}
