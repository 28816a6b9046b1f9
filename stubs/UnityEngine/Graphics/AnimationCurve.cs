// Stand-in for Unity's engine (no rendering: textures, meshes and materials hold data only; cameras do their projection math).
// AnimationCurve and Keyframe: Unity's curve evaluation (cubic Hermite between keys, stepped for infinite tangents, wrap modes outside the keys).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    [Flags] public enum WeightedMode { None = 0, In = 1, Out = 2, Both = 3 }

    [Serializable]
    public struct Keyframe
    {
        float m_Time, m_Value, m_InTangent, m_OutTangent, m_InWeight, m_OutWeight;
        int m_WeightedMode, m_TangentMode;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f, 1f / 3f, 1f / 3f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) : this(time, value, inTangent, outTangent, 1f / 3f, 1f / 3f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; m_InWeight = inWeight; m_OutWeight = outWeight;
            m_WeightedMode = 0; m_TangentMode = 0;
        }
        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
        public float inWeight { get => m_InWeight; set => m_InWeight = value; }
        public float outWeight { get => m_OutWeight; set => m_OutWeight = value; }
        public WeightedMode weightedMode { get => (WeightedMode)m_WeightedMode; set => m_WeightedMode = (int)value; }
        public int tangentMode { get => m_TangentMode; set => m_TangentMode = value; }
    }

    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set => m_Keys = value == null ? new List<Keyframe>() : value.OrderBy(k => k.time).ToList();
        }
        public Keyframe this[int index] => m_Keys[index];
        public int length => m_Keys.Count;
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        // Inserts in time order; a key at an existing time is refused (-1), as in Unity.
        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_Keys.Count; i++) if (m_Keys[i].time == key.time) return -1;
            int idx = m_Keys.FindIndex(k => k.time > key.time);
            if (idx < 0) idx = m_Keys.Count;
            m_Keys.Insert(idx, key);
            return idx;
        }
        public int MoveKey(int index, Keyframe key)
        {
            if (index < 0 || index >= m_Keys.Count) throw new ArgumentException("Index out of bounds.");
            var old = m_Keys[index];
            m_Keys.RemoveAt(index);
            int r = AddKey(key);
            if (r < 0) { m_Keys.Insert(index, old); return index; }
            return r;
        }
        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Keys.Count) throw new ArgumentException("Index out of bounds.");
            m_Keys.RemoveAt(index);
        }
        public void ClearKeys() => m_Keys.Clear();
        public void CopyFrom(AnimationCurve other) { keys = other.keys; preWrapMode = other.preWrapMode; postWrapMode = other.postWrapMode; }
        // Both tangents become a weighted mean of the slopes to the neighbouring keys (weight -1..1 leans to the previous..next slope).
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= m_Keys.Count) return;
            var k = m_Keys[index];
            bool hasPrev = index > 0, hasNext = index < m_Keys.Count - 1;
            float sp = hasPrev ? (k.value - m_Keys[index - 1].value) / (k.time - m_Keys[index - 1].time) : 0f;
            float sn = hasNext ? (m_Keys[index + 1].value - k.value) / (m_Keys[index + 1].time - k.time) : 0f;
            float tan = hasPrev && hasNext ? ((1f - weight) * sp + (1f + weight) * sn) * 0.5f : hasPrev ? sp : sn;
            k.inTangent = k.outTangent = tan;
            m_Keys[index] = k;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float t0 = m_Keys[0].time, t1 = m_Keys[n - 1].time, span = t1 - t0;
            if (time < t0) time = Wrap(time, t0, t1, span, preWrapMode);
            else if (time > t1) time = Wrap(time, t0, t1, span, postWrapMode);
            if (time <= t0) return m_Keys[0].value;
            if (time >= t1) return m_Keys[n - 1].value;
            int i = 0;
            while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
            return Hermite(m_Keys[i], m_Keys[i + 1], time);
        }
        static float Wrap(float time, float t0, float t1, float span, WrapMode mode)
        {
            if (span <= 0f) return t0;
            switch (mode)
            {
                case WrapMode.Loop: return t0 + Mathf.Repeat(time - t0, span);
                case WrapMode.PingPong: return t0 + Mathf.PingPong(time - t0, span);
                default: return Mathf.Clamp(time, t0, t1);
            }
        }
        /// <summary>
        /// This stub always uses plain cubic Hermite interpolation and ignores inWeight, outWeight
        /// and weightedMode. Unity switches to weighted Bezier segments when a key's weightedMode
        /// turns weights on.
        /// </summary>
        static float Hermite(Keyframe a, Keyframe b, float time)
        {
            float dt = b.time - a.time;
            if (dt <= 0f) return a.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt;
            float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tan = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tan), new Keyframe(timeEnd, valueEnd, tan, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);

        public bool Equals(AnimationCurve other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return preWrapMode == other.preWrapMode && postWrapMode == other.postWrapMode && m_Keys.SequenceEqual(other.m_Keys);
        }
        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
        public override int GetHashCode() => m_Keys.Count.GetHashCode();
    }
}
