/*
 * Wraps either a legacy Animation or a Mecanum-style Animator behind one abstract controller, so
 * callers can list animation options, play one by name or option, and return to a default state
 * without knowing which component is underneath. TryCreateController looks for an Animation first
 * and falls back to an Animator, adding the matching subclass as a new component and initialising
 * it. Each subclass fills its own AnimateOption array in Init, and every later call reads that
 * array, so Init must run first. AnimateOption carries its value as a string, converting it on
 * demand into int, float, bool or a JSON snapshot of a legacy AnimationState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.unity.anim.expose;

public abstract class AnimateController : MonoBehaviour
{
    public string UID { get; set; }
    /// <summary>
    /// If com contains a animator or animation, return it's controller.
    /// </summary>
    public static bool TryCreateController(Component com, out AnimateController controller)
    {
        return TryCreateController(com.gameObject, out controller);
    }
    /// <summary>
    /// Returns true only when a controller was created; an Animation wins over an Animator when
    /// both are present. Each successful call adds a fresh component, so two calls on one object
    /// leave two controllers.
    /// </summary>
    public static bool TryCreateController(GameObject com, out AnimateController controller)
    {
        controller = null;
        // A null reference gives false with controller left null.
        if (com is null) return false;
        Animation animation = com.GetComponent<Animation>();
        if (animation)
        {
            controller = CreateController(animation);
        }
        else
        {
            Animator animator = com.GetComponent<Animator>();
            if (animator)
            {
                controller = CreateController(animator);
            }
        }
        return controller != null;
    }
    public abstract IEnumerable<AnimateOption> GetAnimationClips();
    /// <summary>
    /// Subclasses override this; the base returns a fixed label.
    /// </summary>
    public virtual string GetDefaultAnimationName()
    {
        return "默认状态";
    }
    public abstract void AnimateDefault();

    public abstract void UpdateState(AnimateOption newOption);
    public abstract void UpdateState(string animateState);

    /// <summary>
    /// Meant to run as a coroutine: it waits one frame, applies the option, then holds for duration
    /// seconds so a caller yielding on it resumes after the animation time has passed.
    /// </summary>
    public IEnumerator YieldWaitAnimate(AnimateOption opt,float duration)
    {
        yield return null;
        UpdateState(opt);
        yield return new WaitForSeconds(duration);
    }
    /// <summary>
    /// Both factories add the subclass to the component's own GameObject and call Init before
    /// returning, so the returned controller already has its option list.
    /// </summary>
    public static AnimateController CreateController(Animation anim)
    {
        var controller = anim.gameObject.AddComponent<AnimateControllerAnimation>();
        controller.Init(anim);
        return controller;
    }
    public static AnimateController CreateController(Animator anim)
    {
        var controller = anim.gameObject.AddComponent<AnimateControllerAnimator>();
        controller.Init(anim);
        return controller;
    }
    public abstract float GetClipLength(AnimateOption lastActive);
}
namespace com.unity.anim.expose
{

    public class AnimateControllerAnimation : AnimateController
    {
        AnimateOption[] motions;
        Animation controller;
        /// <summary>
        /// Builds one option per AnimationState, then looks for an idle clip, sets it to loop and
        /// starts it playing.
        /// </summary>
        internal void Init(Animation animation)
        {
            this.controller = animation;
            List<AnimateOption> ops = new List<AnimateOption>();
            foreach (AnimationState item in animation)
            {
                ops.Add(new AnimateOption(item));
            }
            motions = ops.ToArray();
            // The idle search checks each option's JSON Value, not just its name, so "idle"
            // anywhere in that text matches; the first match wins.
            var idleName = GetIdleNameFromClips();
            if (!string.IsNullOrEmpty(idleName))
            {
                foreach (AnimationState item in animation)
                {
                    // ParmName holds the clip name, so comparing clip names finds the state chosen
                    // above.
                    if (item.clip.name == idleName)
                    {
                        item.wrapMode = WrapMode.Loop;
                        animation.Play(idleName);
                    }
                }
            }
        }

        /// <summary>
        /// Only names present in motions are cross-faded; empty or unknown names are logged as
        /// errors and nothing plays.
        /// </summary>
        public override void UpdateState(string animateState)
        {
            if (string.IsNullOrEmpty(animateState))
            {
                Debug.LogError("ANIM Cant play named 'empty'");
                return;
            }
            if (MotionsContains(animateState))
            {
                controller.CrossFade(animateState);
            }
            else
            {
                Debug.LogError("ANIM Cant play named '" + animateState + "'");
            }
        }

        private bool MotionsContains(string animateState)
        {
            foreach (var item in motions)
            {
                if (string.Equals(item.ParmName, animateState))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When no idle clip exists the default name is "No animates", which normally is not a
        /// clip, so this logs an error instead of playing.
        /// </summary>
        public override void AnimateDefault()
        {
            UpdateState(GetDefaultAnimationName());
        }

        /// <summary>
        /// Cross-fades without checking the name, then parses the stored JSON; the result is
        /// discarded, but a Value that is not valid snapshot JSON makes GetSnapshot throw after the
        /// fade has started.
        /// </summary>
        public override void UpdateState(AnimateOption newOption)
        {
            controller.CrossFade(newOption.ParmName);
            newOption.GetSnapshot();
        }
        private bool tryGetIdleNameFromClips(out string value)
        {
            value = string.Empty;
            for (int i = 0; i < motions.Length; i++)
            {
                if (motions[i].Value.ToLower().Contains("idle"))
                {
                    value = motions[i].ParmName;
                    return true;
                }
            }
            return false;
        }
        private string GetIdleNameFromClips()
        {
            tryGetIdleNameFromClips(out string val);
            return val;
        }
        public override string GetDefaultAnimationName()
        {

            if (motions != null && motions.Length > 0)
            {
                if (tryGetIdleNameFromClips(out string val))
                {
                    return val;
                }
            }
            return "No animates";
        }
        /// <summary>
        /// Same idle search as tryGetIdleNameFromClips but returns the whole option; on no match
        /// opt stays default with null strings.
        /// </summary>
        public bool TryGetDefaultAnimateState(out AnimateOption opt)
        {
            opt = default;
            for (int i = 0; i < motions.Length; i++)
            {
                if (motions[i].Value.ToLower().Contains("idle"))
                {
                    opt = motions[i];
                    return true;
                }
            }
            return false;
        }
        public AnimateOption GetDefaultAnimateState()
        {
            TryGetDefaultAnimateState(out AnimateOption opt);
            return opt;
        }

        public override IEnumerable<AnimateOption> GetAnimationClips()
        {
            return motions;
        }

        /// <summary>
        /// Looks the clip up by name among the live states; if none matches it warns and returns 1
        /// second so waiting callers still get a positive duration.
        /// </summary>
        public override float GetClipLength(AnimateOption opt)
        {
            foreach (AnimationState item in controller)
            {
                if (string.Equals(item.clip.name, opt.ParmName))
                {
                    return item.clip.length;
                }
            }
            Debug.LogWarning("Unable Get Clip Length for " + opt.flag);
            return 1f;
        }
    }
    public class AnimateControllerAnimator : AnimateController
    {
        AnimateOption[] motions;
        Animator controller;
        /// <summary>
        /// Default state captured in Init from layer 0; layer -1 and position 0 make AnimateDefault
        /// replay that state from its start on the first layer that has it.
        /// </summary>
        private int defaultStateHash;
        private int defaultLayer = -1;
        private string defaultState;
        private float defaultPosition;

        public override IEnumerable<AnimateOption> GetAnimationClips()
        {
            return motions;
        }

        /// <summary>
        /// The option's implicit conversions supply the typed value: float gives NaN on an
        /// unparseable Value, int throws, and bool accepts "True"/"False" or otherwise goes through
        /// the int conversion. Legacy options match no case and are ignored.
        /// </summary>
        public override void UpdateState(AnimateOption newOption)
        {
            switch (newOption.Type)
            {
                case AnimateOptionType.Float:
                    controller.SetFloat(newOption.ParmName, newOption);
                    break;
                case AnimateOptionType.Int:
                    controller.SetInteger(newOption.ParmName, newOption);
                    break;
                case AnimateOptionType.Bool:
                    controller.SetBool(newOption.ParmName, newOption);
                    break;
                case AnimateOptionType.Trigger:
                    controller.SetTrigger(newOption.ParmName);
                    break;

            }
        }

        /// <summary>
        /// Matches on flag, which Init builds as "Type.name"; a Float parameter called Speed is
        /// reached with "Float.Speed". An unmatched string does nothing and logs nothing.
        /// </summary>
        public override void UpdateState(string animateState)
        {
            for (int i = 0; i < motions.Length; i++)
            {
                if (motions[i].flag.Equals(animateState))
                {
                    UpdateState(motions[i]);
                    return;
                }
            }
        }

        public override void AnimateDefault()
        {
            controller.Play(defaultStateHash, defaultLayer, defaultPosition);
        }

        /// <summary>
        /// Must run while the animator has a current state, because the default hash is read from
        /// layer 0 before anything else.
        /// </summary>
        internal void Init(Animator anim)
        {
            this.defaultStateHash = anim.GetCurrentAnimatorStateInfo(0).shortNameHash;
            this.controller = anim;
            var amtorparms = anim.parameters;
            motions = new AnimateOption[amtorparms.Length];
            // motions is an array of structs, so each field is written straight into the array
            // element.
            for (int i = 0; i < amtorparms.Length; i++)
            {
                UnityEngine.AnimatorControllerParameter parm = amtorparms[i];
                motions[i].flag = GetAnimationClipName(parm);
                motions[i].ParmName = parm.name;
                motions[i].Value = GetValue(anim, parm);
                // AnimateOptionType uses the same numbers as Unity's
                // AnimatorControllerParameterType, so this cast keeps Float, Int, Bool and Trigger
                // aligned.
                motions[i].Type = (AnimateOptionType)parm.type;
            }
        }

        /// <summary>
        /// Reads the parameter's current value as text; triggers have no readable value, so they
        /// store the Animator object's name, which UpdateState never converts because triggers use
        /// SetTrigger.
        /// </summary>
        private string GetValue(Animator anim, AnimatorControllerParameter parm)
        {   
            switch (parm.type)
            {
                case AnimatorControllerParameterType.Float:
                    return anim.GetFloat(parm.name).ToString();
                case AnimatorControllerParameterType.Int:
                    return anim.GetInteger(parm.name).ToString();
                case AnimatorControllerParameterType.Bool:
                    return anim.GetBool(parm.name).ToString();
                default:
                    return anim.name;
            }
        }

        private string GetAnimationClipName(AnimatorControllerParameter parm)
        {
            return string.Format("{0}.{1}", parm.type, parm.name);
        }

        /// <summary>
        /// Animator options report no length; callers waiting on this get 0 seconds.
        /// </summary>
        public override float GetClipLength(AnimateOption lastActive)
        {
            return 0f;
        }
    }

    /// <summary>
    /// One playable choice: flag is the lookup key, ParmName the clip or parameter name, and Value
    /// the payload as text, either a number or bool for Animator parameters or a JSON snapshot for
    /// legacy clips.
    /// </summary>
    public struct AnimateOption
    {
        public string flag;
        public AnimateOptionType Type;
        public string ParmName;
        public string Value;
        public int priority;

        public static implicit operator int(AnimateOption option)
        {
            if (int.TryParse(option.Value, out int value))
            {
                return value;
            }
            else
            {
                throw new System.Exception(string.Format("Can not parse {0} to int", option.Value));
            }
        }

        public static implicit operator float(AnimateOption option)
        {
            if (float.TryParse(option.Value, out float value))
            {
                return value;
            }
            return float.NaN;
        }

        /// <summary>
        /// "True" gives true; "1" fails bool parsing and becomes 1 &gt; 0, true; "0" gives false;
        /// text that is neither throws from the int conversion.
        /// </summary>
        public static implicit operator bool(AnimateOption option)
        {
            if (bool.TryParse(option.Value, out bool value))
            {
                return value;
            }
            return ((int)option) > 0;
        }
        public static implicit operator string(AnimateOption option)
        {
            return option.Value;
        }

        /// <summary>
        /// Serialises the state's current settings with LitJson so they can be restored as
        /// AnimationStateData by GetSnapshot.
        /// </summary>
        public AnimateOption(AnimationState state)
        {
            flag = state.clip.name;
            Type = AnimateOptionType.Legacy;
            ParmName = state.clip.name;
            var json = LitJson.JsonMapper.ToJson(AnimationStateData.Bind(state));

            Value = json;
            priority = 0;
        }

        /// <summary>
        /// Any parse failure is replaced by a generic exception with a fixed message, so the
        /// original error detail is not passed on.
        /// </summary>
        public AnimationStateData GetSnapshot()
        {
            try
            {
                return LitJson.JsonMapper.ToObject<AnimationStateData>(Value);
            }
            catch
            {
                throw new System.Exception("无法将数据转化为动画信息快照");
            }

        }
    }
    /// <summary>
    /// Plain field copy of an AnimationState, shaped for JSON serialisation; Bind reads the live
    /// values at call time.
    /// </summary>
    public class AnimationStateData
    {
        public bool enabled;
        public float weight;
        public WrapMode wrapMode;
        public float time;
        public float normalizedTime;
        public float speed;
        public float normalizedSpeed;
        public float length;
        public int layer;
        public AnimationClipData clip;
        public string name;
        public AnimationBlendMode blendMode;

        public static AnimationStateData Bind(AnimationState state)
        {
            return new AnimationStateData()
            {
                clip = AnimationClipData.Bind(state.clip),
                blendMode = state.blendMode,
                enabled = state.enabled,
                layer = state.layer,
                length = state.length,
                name = state.name,
                normalizedSpeed = state.normalizedSpeed,
                normalizedTime = state.normalizedTime,
                speed = state.speed,
                time = state.time,
                weight = state.weight,
                wrapMode = state.wrapMode
            };
        }

    }

    /// <summary>
    /// Value copy of an AnimationClip's read-only properties, nested inside AnimationStateData in
    /// the JSON.
    /// </summary>
    public struct AnimationClipData
    {
        public bool hasMotionFloatCurves;
        public bool hasGenericRootTransform;
        public bool empty;
        public bool humanMotion;
        public bool legacy;
        public WrapMode wrapMode;
        public float frameRate;
        public float length;
        public bool hasMotionCurves;
        public bool hasRootCurves;

        public static AnimationClipData Bind(AnimationClip clip)
        {
            return new AnimationClipData()
            {
                hasGenericRootTransform = clip.hasGenericRootTransform,
                empty = clip.empty,
                frameRate = clip.frameRate,
                hasMotionCurves = clip.hasMotionCurves,
                hasMotionFloatCurves = clip.hasMotionFloatCurves,
                hasRootCurves = clip.hasRootCurves,
                humanMotion = clip.humanMotion,
                legacy = clip.legacy,
                length = clip.length,
                wrapMode = clip.wrapMode
            };
        }
    }

    public struct AnimateOptionState
    {
        public AnimateOption[] Opts;
    }
    /// <summary>
    /// Legacy marks options built from an Animation clip; the other numbers must stay equal to
    /// Unity's parameter type values for the cast in Init to stay correct.
    /// </summary>
    public enum AnimateOptionType
    {
        Legacy = 0,
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }
}
