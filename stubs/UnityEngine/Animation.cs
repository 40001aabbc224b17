// Stand-in for UnityEngine's Animator, AnimationClip and AvatarIKGoal: parameters and the last trigger and state set
// are kept (the host prints them); nothing is animated, IK calls do nothing. Part of the engine stand-in (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; set by the host or from a bundle, as there are no curves here.</summary>
        public float length { get; set; }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        [NonSerialized] readonly Dictionary<int, float> parameters = new Dictionary<int, float>();

        /// <summary>Host: the name of the last trigger set, and of the last state played.</summary>
        [field: NonSerialized] public string lastTrigger { get; private set; }
        [field: NonSerialized] public string lastState { get; private set; }

        /// <summary>A stable hash of the name (FNV-1a); the name is remembered so that triggers can be printed.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
                h = (h ^ c) * 16777619;
            lock (names)
                names[(int)h] = name;
            return (int)h;
        }

        public void SetTrigger(string name) => lastTrigger = name;
        public void SetTrigger(int id) => lastTrigger = names.TryGetValue(id, out string n) ? n : id.ToString();
        public void SetInteger(int id, int value) => parameters[id] = value;
        public float GetFloat(int id) => parameters.TryGetValue(id, out float v) ? v : 0f;
        public void CrossFade(string stateName, float normalizedTransitionDuration) => lastState = stateName;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }

        /// <summary>Back to the default state: parameters cleared (the record of the last trigger stays).</summary>
        public void Rebind() => parameters.Clear();
    }
}
