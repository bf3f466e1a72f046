// Stand-in for Unity's Animator, AnimatorClipInfo and AnimationClip: no animation runs; the played state and parameters are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        private readonly Dictionary<int, string> currentStates = new Dictionary<int, string>();
        private readonly Dictionary<int, KeyValuePair<string, int>> playedStates = new Dictionary<int, KeyValuePair<string, int>>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

        // The state's clip is taken to carry the state's name, as the game's controllers are built.
        // As in Unity, a played state becomes the current one at the animator's next update (the next frame).
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // normalizedTime is ignored, and layer -1 means layer 0 here, where Unity plays the
            // first state with that name.
            playedStates[layer < 0 ? 0 : layer] = new KeyValuePair<string, int>(stateName ?? string.Empty, Time.s_FrameCount);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            KeyValuePair<string, int> played;
            if (playedStates.TryGetValue(layerIndex, out played) && played.Value < Time.s_FrameCount)
            {
                currentStates[layerIndex] = played.Key;
                playedStates.Remove(layerIndex);
            }
            string state;
            if (!currentStates.TryGetValue(layerIndex, out state))
            {
                state = string.Empty;
            }
            AnimationClip clip;
            if (!clips.TryGetValue(state, out clip))
            {
                clip = new AnimationClip();
                clip.name = state;
                clips[state] = clip;
            }
            return new AnimatorClipInfo[] { new AnimatorClipInfo(clip) };
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            // A trigger stays set until ResetTrigger, since no transition ever consumes it here as
            // in Unity.
            bools[name] = true;
        }

        public void ResetTrigger(string name)
        {
            bools[name] = false;
        }

        public void SetInteger(string name, int value)
        {
            ints[name] = value;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            layerWeights[layerIndex] = weight;
        }
    }

    public struct AnimatorClipInfo
    {
        private readonly AnimationClip m_Clip;

        internal AnimatorClipInfo(AnimationClip clip)
        {
            m_Clip = clip;
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
        }
    }

    public class AnimationClip : Object
    {
    }
}
