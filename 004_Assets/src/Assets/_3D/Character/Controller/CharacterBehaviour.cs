/*
 * Drives one character's Animator for the timeline editor. init takes the Animator and sets its
 * speed to 0. It also caches the controller's clips and parameter names, and prepares selection
 * outlines. Playback is stepped by hand: UpdateMotion sets a trigger when the motion changes or
 * its clip has run its length, then advances the Animator by deltaTime times AnimateSpeed.
 * Scrubbing goes through Flash, which jumps straight to a normalized point in a clip. DoString()
 * reads CharacterData, so SetData must come first.
 */
using CalraRio.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using v3dCharacter.Character;

public class CharacterBehaviour : SceneObjectMono
{
    /// <summary>
    /// Property-panel entry of type "charanim" that holds a back reference to its character; Create
    /// adds nothing to the parent.
    /// </summary>
    public class CharacterAnimationsProperty : IProperty
    {
        public CharacterBehaviour ctrl;
        public string PropertyType => "charanim";

        public int Height => -1;

        public int Location { get; set; }
        public CharacterAnimationsProperty(CharacterBehaviour ctrl)
        {
            this.ctrl = ctrl;
        }
        public void Create(RectTransform parent)
        {
        }
    }
    /// <summary>
    /// 动画触发器名称
    /// </summary>
    [SerializeField]
    string[] parms;
    Animator anim;
    float animateTime;


    /// <summary>
    /// 当前播放的动作名称
    /// </summary>
    string updatedAnimName = string.Empty;

    //可循环动作测试，暂时默认为强制可循环
    bool CanLoopMotion = true;

    public string CurrentMotion => m_CurrentMotion;

    public string[] Motions => parms;

    Vector3 position;
    Vector3 origin;
    Knife.PostProcessing.OutlineRegister[] outline;
    public CharacterDataObject CharacterData
    {
        get;
        private set;
    }


    public float AnimateSpeed { get; private set; }

    protected override void Start()
    {
        base.Start();
        init();
    }

    /// <summary>
    /// 内部初始化Animator动画组件，跳过如果已初始化的情况
    /// </summary>
    internal void init()
    {
        // Unity's bool check on the Animator makes this a no-op once it has run, so calling it
        // again after Start does nothing.
        if (anim) return;

        sceneObject = new SceneObject_Character();

        anim = GetComponent<Animator>();
        // Speed 0 stops the Animator from advancing on its own; time then moves only through
        // UpdateMotion's manual Update, SetAnim or a Flash jump.
        anim.speed = 0;

        AnimatorClips = new List<AnimationClip>();
        AnimatorClips.AddRange(anim.runtimeAnimatorController.animationClips);

        var parameters = anim.parameters;

        // Holds the name of every Animator parameter, whatever its type, in declaration order;
        // Motions and GetAnimations return this same array.
        parms = new string[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            parms[i] = parameters[i].name;
        }
        CreateSelectionDetails();
    }

    /// <summary>
    /// 创建角色边缘选取渲染配置
    /// </summary>
    private void CreateSelectionDetails()
    {
        var renderers = transform.GetComponentsInChildren<Renderer>();
        outline = new Knife.PostProcessing.OutlineRegister[renderers.Length];


        for (int i = 0; i < outline.Length; i++)
        {
            // Entries for renderers where RawComponent yields nothing stay null and are skipped
            // here; matches start tinted with the editor selection color and stay disabled until
            // OnSelect.
            outline[i] = VisionHelper.RawComponent<Knife.PostProcessing.OutlineRegister>(renderers[i]);
            if (outline[i])
            {
                outline[i].OutlineTint = Global.EditorConf.SelectionColor;
                outline[i].SetDirty();
                outline[i].enabled = false;
            }
        }
    }


    /// <summary>
    /// 重置当前动作为默认状态
    /// </summary>
    internal void DoString()
    {
        // CharacterData is null until SetData runs, so this needs SetData first.
        DoString(CharacterData.baseMotions);
    }

    /// <summary>
    /// 外部调用，初始化传入角色数据
    /// </summary>
    /// <param name="charData"></param>
    internal void SetData(CharacterDataObject charData)
    {
        this.CharacterData = charData;
        //周期动作
        m_CurrentMotion = CharacterData.baseMotions;
    }

    internal void SetAnim(bool timeflep, float animspeed)
    {
        // timeflep only switches the Animator's own clock on or off. animspeed is stored minus
        // one, so 2 gives AnimateSpeed 1 and 1 gives 0, which makes UpdateMotion's manual step
        // advance nothing.
        anim.speed = timeflep ? 1 : 0;
        this.AnimateSpeed = animspeed - 1;
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }
    public void SetPosition(Vector3 position, float time)
    {


    }
    public override void OnSelect(bool value)
    {
        for (int i = 0; i < outline.Length; i++)
        {
            outline[i].enabled = value;
        }
    }

    public void DoInt(int trigger)
    {
        anim.SetTrigger(trigger);
    }

    public void DoString(string trigger)
    {
        // Fetches the Animator lazily so a trigger can be set before init has run; the motion name
        // is kept for Flash(float).
        if (!anim)
        {
            anim = GetComponent<Animator>();
        }

        m_CurrentMotion = trigger;
        anim.SetTrigger(trigger);
    }

    public override IProperty[] GetProperties()
    {
        List<IProperty> list = new List<IProperty>();
        list.AddRange(base.GetProperties());

        list.Add(new CharacterAnimationsProperty(this));

        return list.ToArray();
    }

    internal string[] GetAnimations()
    {
        return parms;
    }

    public void UpdateMotion(float deltaTime, string motion)
    {
        if (!string.IsNullOrEmpty(motion))
        {
            // Re-fires when the motion changes or, with CanLoopMotion set, once the clip's length
            // has passed since the last trigger. A motion with no clip of that name gets length
            // -1, so it re-fires on every call.
            if (!string.Equals(motion, updatedAnimName) || GetIfLoopPose())
            {

                motionTime = Time.time;
                currentAnimateLength = GetAnimateLength(motion);

                anim.SetTrigger(motion);

                updatedAnimName = motion;
            }
        }
        // Steps the Animator by hand on every call, even when motion is empty; deltaTime 0.02 with
        // AnimateSpeed 1 advances 0.02 s.
        anim.Update(deltaTime * AnimateSpeed);
    }

    /// <summary>
    /// 需要强制循环播放片断的情况
    /// </summary>
    /// <returns></returns>
    private bool GetIfLoopPose()
    {
        return Time.time - motionTime >= currentAnimateLength && CanLoopMotion;
    }

    string m_CurrentMotion;
    internal float GetAnimateLength(string activeMotion)
    {
        // Matches clip names exactly; returns -1 when no clip has this name.
        var clip = AnimatorClips.Find(item => string.Equals(item.name, activeMotion));
        if (clip != null)
        {
            return clip.length;
        }
        return -1;
    }

    /// <summary>
    /// Moves the character straight to a pose with no interpolation.
    /// </summary>
    internal void Flash(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
    }

    internal void Flash(float timeoffset, string motion)
    {
        Flash(motion, timeoffset);
    }

    [Obsolete]
    internal void Flash(float time)
    {
        // Uses the last triggered motion, falling back to the base motion when none has been set.
        if (!string.IsNullOrEmpty(CurrentMotion))
        {
            Flash(CurrentMotion, time);
            return;
        }
        Flash(CharacterData.baseMotions, time);
    }
    internal void Flash(string animateName, float time)
    {
        AnimationClip clip = GetAnimation(animateName);
        if (clip==null)
        {
            return;
        }

        // A zero-length clip returns early so the division below never uses zero.
        if (clip.length == 0)
        {
            return;
        }
        anim.speed = 0;
        // Wraps the time into one loop of the clip: time 5 on a 2 s clip gives 2.5 % 1 = 0.5,
        // halfway through.
        float normalizedTime = time / clip.length%1f;
        // Plays the state with the clip's name on layer -1, the first layer holding it, and holds
        // the pose because speed is 0.
        anim.Play(animateName, -1, normalizedTime);
    }

    internal AnimationClip GetAnimation(string animName)
    {
        return AnimatorClips.Find(item => string.Equals(item.name, animName));
    }

    /// <summary>
    /// Filled in init from the controller's clips; GetAnimation and GetAnimateLength rely on init
    /// having run.
    /// </summary>
    List<AnimationClip> AnimatorClips;

    /// <summary>
    /// Time.time at the last trigger and that clip's length, both read by GetIfLoopPose.
    /// </summary>
    float motionTime;
    float currentAnimateLength;
}
