// Stand-in for the Unity engine's Animator (UnityEngine): parameters, current state per layer with a normalized
// time running 0 to 1 in one second of scaled time, and humanoid bones found by name among the children. As in
// the engine, a state that is played or crossfaded to takes effect at the next update: until the next frame the
// state info still reports the state before it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Avatar : Object { }

    // Unity's numbering for the members listed; a bone is the child named as the member.
    public enum HumanBodyBones { RightHand = 18 }

    public struct AnimatorStateInfo
    {
        readonly string state;

        public AnimatorStateInfo(string state, float normalizedTime)
        {
            this.state = state;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) { return name == state || name == "Base Layer." + state; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;

        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<int, string> states = new Dictionary<int, string>();
        Dictionary<int, float> entryTimes = new Dictionary<int, float>();
        Dictionary<int, AnimatorStateInfo> before = new Dictionary<int, AnimatorStateInfo>();
        Dictionary<int, int> playFrames = new Dictionary<int, int>();

        /// <summary>The state of layer 0, for hosts and tests ("" before any).</summary>
        public string currentState { get { return StateOf(0); } }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value && !was)
                Play(name);
        }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        // Damped: moves exponentially toward value, about 63% of the way in dampTime.
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f)
            {
                floats[name] = value;
                return;
            }
            float current = GetFloat(name);
            floats[name] = current + (value - current) * (1f - (float)System.Math.Exp(-deltaTime / dampTime));
        }

        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }

        public void SetInteger(string name, int value) { ints[name] = value; }

        public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }

        public void Play(string stateName, int layer = -1)
        {
            layer = System.Math.Max(layer, 0);
            before[layer] = GetCurrentAnimatorStateInfo(layer);
            playFrames[layer] = Time.frameCount;
            states[layer] = stateName;
            entryTimes[layer] = Time.time;
        }

        // The transition takes no time: the new state starts whole at the next update.
        public void CrossFade(string stateName, float transitionDuration, int layer = -1) { Play(stateName, layer); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (playFrames.TryGetValue(layerIndex, out int frame) && frame == Time.frameCount)
                return before[layerIndex];
            float entry = entryTimes.TryGetValue(layerIndex, out float t) ? t : 0f;
            return new AnimatorStateInfo(StateOf(layerIndex), (Time.time - entry) / 1f);
        }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return FindChild(transform, humanBoneId.ToString()); }

        string StateOf(int layer) { return states.TryGetValue(layer, out string s) ? s : ""; }

        static Transform FindChild(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                    return child;
                Transform found = FindChild(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
