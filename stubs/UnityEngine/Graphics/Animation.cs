// Stand-in for Unity's engine (no rendering: textures, meshes and materials hold data only; cameras do their projection math).
// AnimationClip, RuntimeAnimatorController, Animator and legacy Animation as data plus playback state:
// they remember what was played and advance its time with Time.time (and Animator.Update); no pose is applied to the bones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        readonly Dictionary<string, (string path, Type type, string prop, AnimationCurve curve)> m_Curves = new Dictionary<string, (string, Type, string, AnimationCurve)>();
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public AnimationClip() { name = ""; }
        // The clip lasts as long as its longest curve.
        public float length
        {
            get
            {
                float l = 0f;
                foreach (var c in m_Curves.Values) if (c.curve != null && c.curve.length > 0) l = Math.Max(l, c.curve[c.curve.length - 1].time);
                return l;
            }
        }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public bool empty => m_Curves.Count == 0;
        /// <summary>
        /// Always false in this stub, whereas Unity reports true for clips that hold humanoid
        /// muscle curves.
        /// </summary>
        public bool humanMotion => false;
        public bool hasGenericRootTransform => m_Curves.Values.Any(c => string.IsNullOrEmpty(c.path) && c.type == typeof(Transform));
        /// <summary>
        /// Fixed at false here, as is hasMotionFloatCurves, whereas Unity reports whether the clip
        /// carries motion curves.
        /// </summary>
        public bool hasMotionCurves => false;
        public bool hasMotionFloatCurves => false;
        public bool hasRootCurves => hasGenericRootTransform;
        public Bounds localBounds { get; set; }
        public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); if (value != null) m_Events.AddRange(value.OrderBy(e => e.time)); } }
        public void AddEvent(AnimationEvent evt) { if (evt == null) throw new ArgumentNullException(nameof(evt)); m_Events.Add(evt); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "|" + type?.FullName + "|" + propertyName;
            if (curve == null) m_Curves.Remove(key); else m_Curves[key] = (relativePath, type, propertyName, curve);
        }
        public void ClearCurves() => m_Curves.Clear();
        /// <summary>
        /// Does nothing in this stub, whereas Unity rewrites the clip's rotation curves so that
        /// neighbouring quaternion keys take the shortest path.
        /// </summary>
        public void EnsureQuaternionContinuity() { }
        // Applies the clip's Transform curves (localPosition / localScale / localEulerAngles[Raw] .x/.y/.z) at 'time'.
        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var c in m_Curves.Values)
            {
                if (c.type != typeof(Transform)) continue;
                var tr = string.IsNullOrEmpty(c.path) ? go.transform : go.transform.Find(c.path);
                if (tr == null) continue;
                string p = c.prop.StartsWith("m_") ? c.prop.Substring(2) : c.prop;
                int dot = p.LastIndexOf('.'); if (dot < 0) continue;
                string what = p.Substring(0, dot).ToLowerInvariant(); int axis = "xyz".IndexOf(p[dot + 1]); if (axis < 0) continue;
                float v = c.curve.Evaluate(time);
                if (what == "localposition") { var x = tr.localPosition; x[axis] = v; tr.localPosition = x; }
                else if (what == "localscale") { var x = tr.localScale; x[axis] = v; tr.localScale = x; }
                else if (what.StartsWith("localeuleranglesraw") || what == "localeulerangles" || what == "localeulerangleshint") { var x = tr.localEulerAngles; x[axis] = v; tr.localEulerAngles = x; }
            }
        }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; } = AnimatorControllerParameterType.Float;
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
        internal AnimatorControllerParameter Clone() => (AnimatorControllerParameter)MemberwiseClone();
    }

    // A controller as the host registers it: its clips (one state per clip, named after it; the first is the default state) and parameters.
    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] m_Clips = new AnimationClip[0];
        internal AnimatorControllerParameter[] m_Parameters = new AnimatorControllerParameter[0];
        protected RuntimeAnimatorController() { name = ""; }
        public RuntimeAnimatorController(AnimationClip[] clips, params AnimatorControllerParameter[] parameters)
        {
            name = "";
            m_Clips = clips?.Where(c => c != null).ToArray() ?? new AnimationClip[0];
            m_Parameters = parameters?.Where(p => p != null).ToArray() ?? new AnimatorControllerParameter[0];
        }
        public virtual AnimationClip[] animationClips => (AnimationClip[])m_Clips.Clone();
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> m_Overrides = new Dictionary<AnimationClip, AnimationClip>();
        RuntimeAnimatorController m_Controller;
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set { m_Controller = value; m_Parameters = value?.m_Parameters ?? new AnimatorControllerParameter[0]; } }
        public AnimationClip this[string name]
        {
            get { var o = m_Controller?.animationClips.FirstOrDefault(c => c.name == name); return o == null ? null : (m_Overrides.TryGetValue(o, out var r) ? r : o); }
            set { var o = m_Controller?.animationClips.FirstOrDefault(c => c.name == name); if (o != null) m_Overrides[o] = value; }
        }
        public AnimationClip this[AnimationClip clip] { get => clip != null && m_Overrides.TryGetValue(clip, out var r) ? r : clip; set { if (clip != null) m_Overrides[clip] = value; } }
        public int overridesCount => m_Controller?.animationClips.Length ?? 0;
        public override AnimationClip[] animationClips => m_Controller?.animationClips.Select(c => this[c] ?? c).ToArray() ?? new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Path, m_Tag; internal float m_NormalizedTime, m_Length, m_Speed, m_SpeedMultiplier; internal bool m_Loop;
        public int fullPathHash => m_Path;
        [Obsolete("Use AnimatorStateInfo.fullPathHash instead.")] public int nameHash => m_Path;
        public int shortNameHash => m_Name;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => m_SpeedMultiplier;
        public int tagHash => m_Tag;
        public bool loop => m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Path || h == m_Name; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
    }
    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip; internal float m_Weight;
        public AnimationClip clip => m_Clip;
        public float weight => m_Weight;
    }
    public struct AnimatorTransitionInfo
    {
        public int fullPathHash => 0;
        public int nameHash => 0;
        public float normalizedTime => 0f;
        public bool anyState => false;
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        readonly Dictionary<int, AnimatorControllerParameter> m_Params = new Dictionary<int, AnimatorControllerParameter>();
        readonly List<int> m_ParamOrder = new List<int>();
        readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        float m_Speed = 1f;
        string m_State = "";
        float m_StateTime; // seconds into the current state, banked at the last speed change
        float m_Since;     // Time.time at the last banking
        float[] m_LayerWeights = { 1f };

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                m_Params.Clear(); m_ParamOrder.Clear(); m_Values.Clear();
                if (value != null)
                    foreach (var p in value.m_Parameters)
                    {
                        int h = Animator.StringToHash(p.name);
                        if (m_Params.ContainsKey(h)) continue;
                        m_Params[h] = p.Clone(); m_ParamOrder.Add(h);
                        m_Values[h] = p.type == AnimatorControllerParameterType.Float ? (object)p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? (object)p.defaultInt : (object)p.defaultBool;
                    }
                var first = value?.animationClips.FirstOrDefault();
                EnterState(first != null ? first.name : "", 0f);
            }
        }
        public bool hasBoundPlayables => m_Controller != null;
        public bool isInitialized => m_Controller != null;
        public Avatar avatar { get; set; }
        public bool isHuman => avatar != null && avatar.isHuman;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool logWarnings { get; set; } = true;
        public float playbackTime { get; set; } = -1f;
        public float speed { get => m_Speed; set { Bank(); m_Speed = value; } }
        /// <summary>
        /// Always 1 in this stub, so only the base layer exists. Unity returns the number of layers
        /// in the assigned controller.
        /// </summary>
        public int layerCount => 1;
        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : null;
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? m_LayerWeights[0] : 0f;
        public void SetLayerWeight(int layerIndex, float weight) { if (layerIndex == 0) m_LayerWeights[0] = weight; }

        // Crc32 of the name, as Unity hashes state and parameter names.
        static readonly uint[] s_Crc = Enumerable.Range(0, 256).Select(i => { uint c = (uint)i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; return c; }).ToArray();
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        public AnimatorControllerParameter[] parameters => m_ParamOrder.Select(h => m_Params[h].Clone()).ToArray();
        public int parameterCount => m_ParamOrder.Count;
        public AnimatorControllerParameter GetParameter(int index) => index >= 0 && index < m_ParamOrder.Count ? m_Params[m_ParamOrder[index]].Clone() : throw new IndexOutOfRangeException("Index must be between 0 and " + m_ParamOrder.Count);

        bool Check(int id, AnimatorControllerParameterType type, string label)
        {
            if (m_Controller == null) { if (logWarnings) Debug.LogWarning("Animator is not playing an AnimatorController"); return false; }
            if (!m_Params.TryGetValue(id, out var p)) { if (logWarnings) Debug.LogWarning("Parameter '" + (label ?? id.ToString()) + "' does not exist."); return false; }
            bool boolish = type == AnimatorControllerParameterType.Bool || type == AnimatorControllerParameterType.Trigger;
            bool pBoolish = p.type == AnimatorControllerParameterType.Bool || p.type == AnimatorControllerParameterType.Trigger;
            if (p.type != type && !(boolish && pBoolish)) { if (logWarnings) Debug.LogWarning("Parameter type '" + type + "' does not match."); return false; }
            return true;
        }
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value, name);
        public void SetFloat(int id, float value) => SetFloat(id, value, null);
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, Mathf.Lerp(GetFloat(name), value, dampTime <= 0f ? 1f : deltaTime / dampTime));
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, Mathf.Lerp(GetFloat(id), value, dampTime <= 0f ? 1f : deltaTime / dampTime));
        void SetFloat(int id, float value, string label) { if (Check(id, AnimatorControllerParameterType.Float, label)) m_Values[id] = value; }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Values.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value, name);
        public void SetInteger(int id, int value) => SetInteger(id, value, null);
        void SetInteger(int id, int value, string label) { if (Check(id, AnimatorControllerParameterType.Int, label)) m_Values[id] = value; }
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Values.TryGetValue(id, out var v) && v is int i ? i : 0;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value, name);
        public void SetBool(int id, bool value) => SetBool(id, value, null);
        void SetBool(int id, bool value, string label) { if (Check(id, AnimatorControllerParameterType.Bool, label)) m_Values[id] = value; }
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Values.TryGetValue(id, out var v) && v is bool b && b;
        // A trigger stays set until a transition consumes it or ResetTrigger clears it.
        public void SetTrigger(string name) => SetBool(StringToHash(name), true, name);
        public void SetTrigger(int id) => SetBool(id, true, null);
        public void ResetTrigger(string name) => SetBool(StringToHash(name), false, name);
        public void ResetTrigger(int id) => SetBool(id, false, null);
        public bool IsParameterControlledByCurve(string name) => false;

        AnimationClip ClipOf(string state) => m_Controller?.animationClips.FirstOrDefault(c => c != null && c.name == state);
        string StateOf(int hash)
        {
            if (m_Controller == null) return null;
            foreach (var c in m_Controller.animationClips)
                if (c != null && (StringToHash(c.name) == hash || StringToHash("Base Layer." + c.name) == hash)) return c.name;
            return null;
        }
        public bool HasState(int layerIndex, int stateID) => layerIndex == 0 && StateOf(stateID) != null;

        void Bank() { float now = Time.time; m_StateTime += (now - m_Since) * m_Speed; m_Since = now; }
        void EnterState(string state, float seconds) { m_State = state; m_StateTime = seconds; m_Since = Time.time; }
        float StateSeconds => m_StateTime + (Time.time - m_Since) * m_Speed;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime, stateName);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateNameHash, layer, normalizedTime, null);
        void Play(int hash, int layer, float normalizedTime, string label)
        {
            string state = StateOf(hash);
            if (state == null) { if (m_Controller != null && logWarnings) Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            float len = ClipOf(state)?.length ?? 0f;
            if (float.IsNegativeInfinity(normalizedTime)) { if (state != m_State) EnterState(state, 0f); }
            else EnterState(state, normalizedTime * len);
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            float len = ClipOf(StateOf(StringToHash(stateName)) ?? "")?.length ?? 0f;
            Play(stateName, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : (len > 0f ? fixedTime / len : 0f));
        }
        /// <summary>
        /// The fade is not modelled: this stub jumps to the target state at once and ignores the
        /// transition duration. Unity blends between the two states over that duration and reports
        /// the transition while it runs.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Play(stateName, layer, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Play(stateHashName, layer, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => PlayInFixedTime(stateName, layer, fixedTimeOffset);

        // Advances the current state by deltaTime scaled by speed (on top of the frame time that passes).
        public void Update(float deltaTime) { Bank(); m_StateTime += deltaTime * m_Speed; }
        public void Rebind() { var c = m_Controller; runtimeAnimatorController = c; }
        /// <summary>
        /// Does nothing in this stub. Unity writes default values for the animated properties, and
        /// it starts and stops playback and recording in the methods below.
        /// </summary>
        public void WriteDefaultValues() { }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public void StartRecording(int frameCount) { }
        public void StopRecording() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var clip = ClipOf(m_State);
            float len = clip?.length ?? 0f;
            bool loop = clip != null && (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong);
            float sec = StateSeconds;
            float nt = len > 0f ? sec / len : (m_State.Length > 0 ? 1f : 0f);
            return new AnimatorStateInfo
            {
                m_Name = StringToHash(m_State), m_Path = StringToHash("Base Layer." + m_State), m_Tag = StringToHash(""),
                m_NormalizedTime = nt, m_Length = len, m_Speed = 1f, m_SpeedMultiplier = 1f, m_Loop = loop
            };
        }
        /// <summary>
        /// Always default in this stub, and IsInTransition is always false, because no transitions
        /// run here. Unity reports the target state while a transition is in progress.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var c = ClipOf(m_State);
            return c == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { m_Clip = c, m_Weight = 1f } };
        }
        public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips) { clips.Clear(); clips.AddRange(GetCurrentAnimatorClipInfo(layerIndex)); }
        public int GetCurrentAnimatorClipInfoCount(int layerIndex) => GetCurrentAnimatorClipInfo(layerIndex).Length;
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
    }

    public class Avatar : Object
    {
        protected Avatar() { }
        /// <summary>
        /// Always true in this stub, whereas Unity reports false for an avatar that failed to
        /// build.
        /// </summary>
        public bool isValid => true;
        public bool isHuman { get; protected set; }
    }

    // Legacy Animation: named states over clips, played, cross-faded, queued and stopped; their time runs with Time.time.
    public sealed class AnimationState
    {
        internal readonly Animation m_Owner;
        float m_Banked, m_Since, m_Speed = 1f;
        bool m_Enabled;
        internal AnimationState(Animation owner, AnimationClip clip, string name) { m_Owner = owner; this.clip = clip; this.name = name; wrapMode = clip.wrapMode; }
        public AnimationClip clip { get; }
        public string name { get; set; }
        public bool enabled
        {
            get { Settle(); return m_Enabled; }
            set { if (value && !m_Enabled) m_Since = Time.time; else if (!value && m_Enabled) m_Banked = RawTime; m_Enabled = value; }
        }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length => clip.length;
        public float speed { get => m_Speed; set { m_Banked = RawTime; m_Since = Time.time; m_Speed = value; } }
        public float normalizedSpeed { get => length > 0f ? m_Speed / length : 0f; set => speed = value * length; }
        float RawTime => m_Enabled ? m_Banked + (Time.time - m_Since) * m_Speed : m_Banked;
        public float time { get { Settle(); return RawTime; } set { m_Banked = value; m_Since = Time.time; } }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        WrapMode EffectiveWrap => wrapMode != WrapMode.Default ? wrapMode : (m_Owner.wrapMode != WrapMode.Default ? m_Owner.wrapMode : clip.wrapMode);
        // A Once/Default state stops (and rewinds) when its clip has run out, as Unity does.
        void Settle()
        {
            if (!m_Enabled) return;
            var w = EffectiveWrap;
            if ((w == WrapMode.Default || w == WrapMode.Once) && (RawTime >= length || RawTime < 0f)) { m_Enabled = false; m_Banked = 0f; weight = 0f; }
        }
        /// <summary>
        /// Does nothing in this stub. Unity limits the state to the given transform and,
        /// optionally, its children.
        /// </summary>
        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
        public void RemoveMixingTransform(Transform mix) { }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        [NonSerialized] readonly Queue<string> m_Queue = new Queue<string>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public bool animateOnlyIfVisible { get; set; } = true;
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }

        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public IEnumerator GetEnumerator() => m_States.ToList().GetEnumerator();
        public int GetClipCount() => m_States.Count;
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public AnimationState GetState(int index) => m_States[index];

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: clip is null"); return; }
            RemoveClip(newName);
            m_States.Add(new AnimationState(this, clip, newName));
        }
        /// <summary>
        /// The frame range is ignored here and the whole clip is added. Unity builds a new clip
        /// that covers only firstFrame to lastFrame.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) => AddClip(clip, newName);
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) => AddClip(clip, newName);
        public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }
        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }

        AnimationState DefaultState()
        {
            if (clip == null) return null;
            var s = m_States.FirstOrDefault(x => x.clip == clip);
            if (s == null) { s = new AnimationState(this, clip, clip.name); m_States.Add(s); }
            return s;
        }
        public bool isPlaying { get { Dequeue(); return m_States.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { Dequeue(); var s = this[name]; return s != null && s.enabled; }

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) { var s = DefaultState(); return s != null && Play(s.name, mode); }
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            var s = this[animation];
            if (s == null) { Debug.LogWarning("The AnimationClip '" + animation + "' used by the Animation component '" + name + "' must be marked as Legacy."); return false; }
            foreach (var o in m_States) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) Stop(o);
            if (!s.enabled) s.time = 0f;
            s.enabled = true; s.weight = 1f;
            return true;
        }
        public void CrossFade(string animation) => CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
        public void CrossFade(string animation, float fadeLength) => CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        /// <summary>
        /// No fade happens in this stub: the state plays at once, with full weight, as in Play.
        /// Unity ramps the weights over fadeLength.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation, mode);
        public void Blend(string animation) => Blend(animation, 1f, 0.3f);
        public void Blend(string animation, float targetWeight) => Blend(animation, targetWeight, 0.3f);
        /// <summary>
        /// In this stub the weight jumps straight to targetWeight, whereas Unity fades it over
        /// fadeLength.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength) { var s = this[animation]; if (s == null) return; if (!s.enabled) { s.time = 0f; s.enabled = true; } s.weight = targetWeight; }
        public AnimationState PlayQueued(string animation) => PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        public AnimationState PlayQueued(string animation, QueueMode queue) => PlayQueued(animation, queue, PlayMode.StopSameLayer);
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            var s = this[animation]; if (s == null) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode); else m_Queue.Enqueue(animation);
            return s;
        }
        public AnimationState CrossFadeQueued(string animation) => PlayQueued(animation);
        public AnimationState CrossFadeQueued(string animation, float fadeLength) => PlayQueued(animation);
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) => PlayQueued(animation, queue);
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) => PlayQueued(animation, queue, mode);
        void Dequeue() { while (m_Queue.Count > 0 && !m_States.Any(s => s.enabled)) Play(m_Queue.Dequeue()); }

        static void Stop(AnimationState s) { s.enabled = false; s.time = 0f; s.weight = 0f; }
        public void Stop() { m_Queue.Clear(); foreach (var s in m_States) Stop(s); }
        public void Stop(string name) { var s = this[name]; if (s != null) Stop(s); }
        public void Rewind() { foreach (var s in m_States) s.time = 0f; }
        public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0f; }
        public void Sample() { foreach (var s in m_States) if (s.enabled) s.clip.SampleAnimation(gameObject, s.time); }
        /// <summary>
        /// Does nothing in this stub, whereas Unity synchronises the playback speed of the states
        /// in the given layer.
        /// </summary>
        public void SyncLayer(int layer) { }
    }
}
