/*
 * Scripted UI animation clips move, fade, scale and rotate scene items looked up by a string UID,
 * and a player runs those clips in ordered steps. Each clip stores its timing, target UID and
 * trigger type and can save and load them as a compact string. The player groups each clip with
 * the SameAsBefore clips that follow it into one step and runs that step's coroutines together. It
 * continues on its own into AutoAfter clips and can also step back one clip at a time. A cached
 * name-to-Type lookup and a small id/name category list complete the code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalraRio.Unity;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;
using Random = UnityEngine.Random;
#pragma warning disable 1591

#region 图像动画
/// <summary>
/// 放入画面效果
/// </summary>
public class A_YA_MviLeftFadeOut : YieldableMVIAnimateClip
{
    public A_YA_MviLeftFadeOut()
    {
        // The Duration setter clamps to the range 0.01 to 9999, so 0.35 is stored as given.
        this.Duration = .35f;
    }

    /// <summary>
    /// The original anchored position is recorded before anything moves, so that Reset and
    /// OnFinishAnimate can put the item back. Alpha is then set to 1 at once (zero fade time), so
    /// the item is visible before the slide starts. The guard skips items that are already
    /// prepared, so a position that has already moved is not recorded again.
    /// </summary>
    public override void Prepare()
    {
        if (Mvi && Mvi.isAnimatePrepared == false)
        {
            RecordRectPosition();

            Mvi.GetGraphic()?.CrossFadeAlpha(1, 0, true);

            Mvi.Prepare(this);

        }
    }

    /// <summary>
    /// Undoes the slide and shows the item at full alpha again, as before the first play.
    /// </summary>
    public override void Reset()
    {
        if (Mvi)
        {
            if (hasRecordPosition)
            {
                Mvi.Rect.anchoredPosition = recordedPosition;
            }

            Mvi.GetGraphic()?.CrossFadeAlpha(1, 0, true);
        }

    }

    private bool hasRecordPosition = false;
    private Vector2 recordedPosition = Vector2.zero;
    /// <summary>
    /// Distance in anchored units that the item slides left over the full Duration.
    /// </summary>
    private int flipLength = 1000;
    /// <summary>
    /// The item slides left and fades out at the same time. Progress is 1 minus the remaining time
    /// divided by Duration, and the offset is flipLength times that progress. With Duration 0.35
    /// and 0.175 s left, progress is 0.5 and the item is 500 units left of its recorded spot. The
    /// clamp keeps the remaining time from going negative on the last frame.
    /// </summary>
    public override IEnumerator WaitAnimate()
    {
        if (!hasRecordPosition)
        {
            RecordRectPosition();
        }

        yield return new WaitForSeconds(Delay);
        var endTime = Time.time + Duration;
        if (Mvi)
        {
            var graphic = Mvi.GetGraphic();
            graphic?.CrossFadeAlpha(0.0f, Duration, false);
        }
        while (endTime > Time.time)
        {
            Mvi.Rect.anchoredPosition = recordedPosition - new Vector2(flipLength, 0) * (1 - Mathf.Clamp(endTime - Time.time, 0, 9999) / Duration);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();

        // End releases the item and calls OnFinishAnimate, which moves it back in place while it
        // stays invisible.
        End();
    }

    void RecordRectPosition()
    {
        this.hasRecordPosition = true;
        this.recordedPosition = Mvi.Rect.anchoredPosition;
    }

    /// <summary>
    /// The position is restored but alpha is left at 0, so the item ends hidden at its original
    /// spot until Reset shows it again.
    /// </summary>
    protected override void OnFinishAnimate()
    {
        if (hasRecordPosition)
        {
            Mvi.Rect.anchoredPosition = recordedPosition;
        }

        Mvi.GetGraphic()?.CrossFadeAlpha(0, 0, true);
    }
}


/// <summary>
/// 回转淡入效果
/// </summary>
public class A_YA_MviRotateIn : YieldableMVIAnimateClip
{

    Vector3 recordScale;
    Vector2 anchorPosition;
    Vector3 recordAngle;
    /// <summary>
    /// Marks whether the transform values above are held. RestoreAngleAndScale clears it, so the
    /// next play records the item's current transform again.
    /// </summary>
    bool recordValue = false;



    /// <summary>
    /// The curves are looked up by key when the clip is constructed, so these keys must already be
    /// present in VisionApp.Curves at that point.
    /// </summary>
    AnimationCurve liner = VisionApp.Curves["liner"];
    AnimationCurve sWave1 = VisionApp.Curves["sWave_1"];
    AnimationCurve sWave2 = VisionApp.Curves["sWave_2"];
    public A_YA_MviRotateIn()
    {
        Duration = 1f;
    }
    /// <summary>
    /// Scale is set to zero after the transform is recorded, so the item is hidden until the
    /// animation grows it and the saved scale is still the original one.
    /// </summary>
    public override void Prepare()
    {
        if (Mvi && Mvi.isAnimatePrepared == false)
        {
            Mvi.Prepare(this);
            if (!recordValue)
                RecordAngleAndScale();

            Mvi.Rect.localScale = Vector3.zero;
        }
    }

    public override void Reset()
    {
        if (recordValue)
            RestoreAngleAndScale();
    }
    public override IEnumerator WaitAnimate()
    {
        if (!recordValue)
            RecordAngleAndScale();

        yield return new WaitForSeconds(Delay);
        var endTime = Time.time + Duration;
        while (endTime > Time.time)
        {
            // These three steps turn time into progress from 0 to 1: (now − endTime) / Duration +
            // 1. With Duration 1 and 0.25 s gone, −0.75 / 1 + 1 gives 0.25.
            var t = Time.time - endTime;
            t = t / Duration;
            t++;
            animateWithTime(t);
            yield return new WaitForEndOfFrame();
        }
        End();
    }

    protected override void OnFinishAnimate()
    {
        if (recordValue)
            RestoreAngleAndScale();
    }

    /// <summary>
    /// All values are relative to the recorded transform. The x offset is −600 times liner at 1−t,
    /// the y offset is 100 times sWave_1 at t, the uniform scale is liner at t, and the z rotation
    /// is sWave_2 at t times 360 degrees.
    /// </summary>
    void animateWithTime(float t)
    {
        float volume = -600 * liner.Evaluate(1 - t);
        float v2 = 100 * sWave1.Evaluate(t);
        Mvi.Rect.anchoredPosition = (anchorPosition + new Vector2(volume, v2));
        Vector3 scale = Vector3.one * liner.Evaluate(t);
        Mvi.Rect.localScale = scale;
        Vector3 eulerAngles = new Vector3(0, 0, sWave2.Evaluate(t) * 360);
        Mvi.Rect.localEulerAngles = eulerAngles;
    }

    void RecordAngleAndScale()
    {
        recordValue = true;
        recordAngle = Mvi.Rect.localEulerAngles;
        recordScale = Mvi.Rect.localScale;
        anchorPosition = Mvi.Rect.anchoredPosition;
    }

    void RestoreAngleAndScale()
    {
        recordValue = false;
        Mvi.Rect.localScale = recordScale;
        Mvi.Rect.anchoredPosition = anchorPosition;
        Mvi.Rect.localEulerAngles = recordAngle;
    }

}


/// <summary>
/// 收缩淡入效果
/// </summary>
public class A_YA_MviSizeChange : YieldableMVIAnimateClip
{
    AnimationClip clip;

    readonly string animateName = "SizeChangeAndRotate";
    Animation lagcyAnimateSystem;
    /// <summary>
    /// The clip is loaded from Resources under a fixed folder plus animateName, and the constructor
    /// copies its length into Duration.
    /// </summary>
    AnimationClip GetClip() => Resources.Load<AnimationClip>("Animations/AYAsysAnimate/" + animateName);
    public A_YA_MviSizeChange()
    {
        clip = GetClip();
        Duration = clip.length;
    }

    /// <summary>
    /// The clip is removed under its name and then added again, so repeated Prepare calls register
    /// it again instead of stacking copies on the Animation component.
    /// </summary>
    public override void Prepare()
    {
        lagcyAnimateSystem = VisionHelper.RawComponent<Animation>(Mvi);
        lagcyAnimateSystem.RemoveClip(animateName);
        lagcyAnimateSystem.AddClip(clip, animateName);

    }
    Vector3 recordScale;
    Vector3 recordAngle;
    public override void Reset()
    {
        if (recordValue)
            RestoreAngleAndScale();
    }
    /// <summary>
    /// Scale and rotation are recorded again on every play, but position is not. Only those two
    /// values are restored at the end. The wait after CrossFade is the clip's own length plus one
    /// frame.
    /// </summary>
    public override IEnumerator WaitAnimate()
    {
        RecordAngleAndScale();
        yield return new WaitForSeconds(Delay);
        lagcyAnimateSystem.CrossFade(animateName);
        yield return new WaitForSeconds(Duration);
        yield return new WaitForEndOfFrame();
        End();
    }

    protected override void OnFinishAnimate()
    {
        if (recordValue)
            RestoreAngleAndScale();

    }

    void RecordAngleAndScale()
    {
        recordValue = true;
        recordAngle = Mvi.Rect.localEulerAngles;
        recordScale = Mvi.Rect.localScale;
    }

    void RestoreAngleAndScale()
    {
        recordValue = false;
        Mvi.Rect.localScale = recordScale;
        Mvi.Rect.localEulerAngles = recordAngle;
        Debug.Log("Restore ani_mvi_sizexx");
    }

    bool recordValue = false;
}


#endregion

#region 动画播放器
/// <summary>
/// 一个YieldableAnimateClip是一个可以置入播放器中的Yieldable实体对象
/// </summary>
public abstract class YieldableAnimateClip : IYieldableAnimateClip
{
    //数据
    public string TargetType { get; protected set; } = "未设置";
    /// <summary>
    /// 持续时间
    /// </summary>
    const float base_Duration = 1;
    /// <summary>
    /// Starts at base_Duration (1). SetAsDefaultProperties also sets it back to 1 each time a
    /// config is loaded.
    /// </summary>
    protected float m_Duration = base_Duration;
    /// <summary>
    /// 延时
    /// </summary>
    float m_Delay = 0;
    /// <summary>
    /// 目标项目的UID
    /// </summary>
    string m_ItemUid { get; set; }
    /// <summary>
    /// 预加载动画数据
    /// </summary>
    public abstract void Prepare();
    /// <summary>
    /// 重置动画数据
    /// </summary>
    public abstract void Reset();
    /// <summary>
    /// 终止协程后的调用的恢复命令
    /// </summary>
    public abstract void End();
    /// <summary>
    /// <para>动画是否能播放?</para>
    /// <para>这个混合了2个因素：</para>
    /// <para>1 目标对象丢失了</para>
    /// <para>2 目标对象已经被标记为销毁</para>
    /// </summary>
    /// <returns></returns>
    public abstract bool CheckIfAnimateAvailable();
    /// <summary>
    /// <para>如果你要写一个支持协程的动画请提供这个函数</para>
    /// <para>这个函数将被播放器调用并接受播放器中的finish回调以等待1个动画完成</para>
    /// </summary>
    /// <returns></returns>
    public abstract IEnumerator WaitAnimate();

    #region 控制参数

    /// <summary>
    /// 持续时间
    /// </summary>
    public float Duration
    {
        get => m_Duration;
        // Values are clamped to the range 0.01 to 9999, so a zero or negative duration cannot
        // reach the progress divisions in the subclasses. Delay below is clamped to the range 0 to
        // 99: −3 becomes 0 and 150 becomes 99.
        set => m_Duration = Mathf.Clamp(value, 0.01f, 9999);
    }

    /// <summary>
    /// 延时
    /// </summary>
    public float Delay
    {
        get => m_Delay;
        set => m_Delay = Mathf.Clamp(value, 0, 99);
    }
    /// <summary>
    /// 触发器类型
    /// </summary>
    public AnimateTriggerType triggerType { get; set; }
    /// <summary>
    /// 目标项目的UID
    /// </summary>
    public string ItemUid { get => m_ItemUid; set { m_ItemUid = value; OnSetItemUID(); } }

    /// <summary>
    /// 当前是否正在播放动画
    /// </summary>
    public virtual bool isAnimating { get; set; }

    /// <summary>
    /// <para>动画是否能播放?</para>
    /// <para>这个混合了2个因素：</para>
    /// <para>1 目标对象丢失了</para>
    /// <para>2 目标对象已经被标记为销毁</para>
    /// </summary>
    /// <returns></returns>
    public bool Available { get => CheckIfAnimateAvailable(); }

    /// <summary>
    /// 退出动画时触发的回调
    /// </summary>
    /// <value></value>
    public System.Action OnAnimateQuit { get; set; }
    #endregion

    #region 保存/导入
    /// <summary>
    /// 从字符串导入全部参数
    /// </summary>
    public void SetConfig(string cfg)
    {
        // Expects a JSON array of two strings, as written by GetConfig. The first holds the base
        // fields and goes to SetBaseConfig. The second is the subclass's own data and goes to
        // setConfig.
        var strs = JsonMapper.ToObject<string[]>(cfg);
        SetBaseConfig(strs[0]);
        setConfig(strs[1]);
    }
    /// <summary>
    /// 从字符串导入基础参数
    /// </summary>
    private void SetBaseConfig(string cfg)
    {
        // Defaults are applied first, so any field that is missing or cannot be parsed falls back
        // to them. The format is Duration|Delay|ItemUid|trigger as an int. For example,
        // "0.5|0.2|abc|1" gives Duration 0.5, Delay 0.2, ItemUid "abc" and trigger type 1. A bad
        // duration becomes 1, a bad delay becomes 0 and a bad trigger becomes 0.
        SetAsDefaultProperties();
        if (string.IsNullOrEmpty(cfg))
        {
            return;
        }

        var strs = cfg.Split('|');
        if (strs.Length == 0)
        {
            return;
        }

        if (!float.TryParse(strs?[0], out float f))
        {
            f = 1;
        }

        Duration = f;
        if (strs.Length > 1)
        {
            if (!float.TryParse(strs?[1], out f))
            {
                f = 0;
            }
            Delay = f;
            if (strs.Length > 2)
            {
                ItemUid = strs?[2];
                if (strs.Length > 3)
                {
                    if (!int.TryParse(strs?[3], out int result))
                    {
                        result = 0;
                    }
                    triggerType = (AnimateTriggerType)result;
                }
            }
        }
    }
    /// <summary>
    /// Hook that runs each time ItemUid is assigned, including the empty UID set by
    /// SetAsDefaultProperties.
    /// </summary>
    protected virtual void OnSetItemUID()
    {

    }
    /// <summary>
    /// 重置缺省参数
    /// </summary>

    void SetAsDefaultProperties()
    {
        Duration = 1;
        Delay = 0;
        ItemUid = "";
        triggerType = AnimateTriggerType.MouseClick;
    }

    /// <summary>
    /// 输出全部参数为字符串
    /// </summary>
    /// <returns></returns>
    public string GetConfig()
    {
        // Inverse of SetConfig. It writes the pipe-joined base fields and the subclass string as a
        // two-element JSON array.
        var base_c = GetBaseConfig();
        var c = getConfig();
        return JsonMapper.ToJson(new[] { base_c, c });
    }

    private string GetBaseConfig()
    {
        return $"{Duration}|{Delay}|{ItemUid}|{((int)triggerType)}";
    }

    protected virtual string getConfig() => string.Empty;
    protected virtual void setConfig(string conf)
    {

    }
    #endregion
}


/// <summary>
/// 播放器
/// </summary>
public class YieldableAnimatePlayer
{
    /// <summary>
    /// <para>这个播放器在Next指针处发育，</para>
    /// <para>为了能播放较前部的动画或者跳转必须具备反转缓存输出的能力</para>
    /// <para>让该后你可以一次回滚1步并恢复whole的事件对象至其变化之前。</para>
    /// <para>在播放后面的动画时也应当适当的恢复缓存</para>
    /// </summary>
    IYieldableAnimateClip[] Yieldables;

    /// <summary>
    /// 当前位置
    /// </summary>
    int position;

    /// <summary>
    /// True while position is in the range 0 to Length−1. MoveForwardable is true in the range 1 to
    /// Length. With three clips, position 0 allows only forward play and position 3 allows only
    /// stepping back.
    /// </summary>
    public bool MoveNextable { get; private set; }

    /// <summary>
    /// 能否手动+1步
    /// </summary>
    public bool MoveForwardable { get; private set; }

    /// <summary>
    /// 在移动下一步并检测动画完成后的回调
    /// </summary>
    /// <value></value>
    public System.Action OnMoveNextCheck { private get; set; }

    /// <summary>
    /// Handle of the running RunNext or moveNext coroutine. KillTaskAndYields stops it together
    /// with mulYield.
    /// </summary>
    System.Collections.IEnumerator run;

    MutipleYield mul;
    System.Collections.IEnumerator mulYield;
    /// <summary>
    /// Clips of the step now playing. QuickFinish ends exactly these, and moveNext fills the list
    /// again for each step.
    /// </summary>
    List<IYieldableAnimateClip> frameYeidls;
    public bool Moving;
    public YieldableAnimatePlayer(IYieldableAnimateClip[] clips)
    {
        this.Yieldables = clips;
        Detective();
    }
    void Detective()
    {
        MoveNextable = (position >= 0 && position < Yieldables.Length);
        MoveForwardable = position > 0 && position <= Yieldables.Length;
    }
    /// <summary>
    /// Stops and ends everything first. Every clip's Reset runs before any clip's Prepare, so a
    /// Reset on one clip cannot undo another clip's Prepare on the same item. Position then goes
    /// back to the first clip.
    /// </summary>
    public void Prepare()
    {
        Kill();
        foreach (var yieldable in Yieldables)
        {
            yieldable.Reset();
        }
        foreach (var yieldable in Yieldables)
        {
            yieldable.Prepare();
        }
        position = 0;
        Detective();

    }
    public void ResetAllClik()
    {
        foreach (var yieldable in Yieldables)
        {
            yieldable.Reset();
        }
    }
    public void Kill()
    {
        KillTaskAndYields();

        foreach (var yieldable in Yieldables)
        {
            yieldable.End();
        }
    }

    /// <summary>
    /// The coroutines are only killed while Moving is set. The grouped waiter is killed whenever
    /// one exists.
    /// </summary>
    void KillTaskAndYields()
    {
        if (Moving)
        {
            CoroutineHelper.Kill(run);
            CoroutineHelper.Kill(mulYield);
        }
        mul?.Kill();
        Moving = false;
    }
    /// <summary>
    /// 启动step0
    /// </summary>
    internal bool Step0()
    {
        // Starts playback by itself when the first clip does not wait for a click (AutoAfter or
        // SameAsBefore), and returns true in that case.
        if (Yieldables != null && Yieldables.Length > 0)
        {
            var yd = Yieldables[0];
            if (yd.triggerType == AnimateTriggerType.AutoAfter || yd.triggerType == AnimateTriggerType.SameAsBefore)
            {
                MoveNext();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 移动到下一步
    /// </summary>
    public void MoveNext()
    {
        // A call made while a step is already playing does not queue a second step. It skips the
        // current step to its end state.
        if (Moving == false)
            run = CoroutineHelper.PushCoroutine(RunNext());
        else
        {
            QuickFinish();
        }
    }

    /// <summary>
    /// Position was already moved past the current step inside moveNext, so after this skip the
    /// next MoveNext plays the following step. OnMoveNextCheck is not invoked on this path.
    /// </summary>
    private void QuickFinish()
    {
        KillTaskAndYields();

        for (int i = 0; i < frameYeidls.Count; i++)
        {
            frameYeidls[i].End();
        }
        Detective();
    }

    IEnumerator RunNext()
    {
        yield return moveNext();
        OnMoveNextCheck?.Invoke();
    }
    IEnumerator moveNext()
    {
        if (Moving)
        {
            yield break;
        }

        // Nothing to play once every clip has been used. The outer RunNext still invokes
        // OnMoveNextCheck.
        if (this.position >= Yieldables.Length)
        {
            yield break;
        }

        Moving = true;
        frameYeidls = new List<IYieldableAnimateClip>();
        var firstAnim = Yieldables[position];
        frameYeidls.Add(firstAnim);
        // Groups the clip at position with each clip right after it whose trigger is SameAsBefore.
        // For triggers [Click, SameAsBefore, AutoAfter, Click], this step plays clips 0 and 1
        // together and leaves position at 2.
        while (true)
        {
            this.position++;
            if (position >= this.Yieldables.Length)
            {
                break;
            }

            if (Yieldables[position].triggerType != AnimateTriggerType.SameAsBefore)
            {
                break;
            }

            frameYeidls.Add(Yieldables[position]);
        }

        var array = new IEnumerator[frameYeidls.Count];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = frameYeidls[i].WaitAnimate();
        }

        // MutipleYield runs every WaitAnimate of the step, and the player waits until it reports
        // that they have finished. End is then called on each clip of the step.
        mul = new MutipleYield(array);
        mulYield = mul.WaitFinished();
        yield return mulYield;

        mul = null;
        for (int i = 0; i < frameYeidls.Count; i++)
        {
            frameYeidls[i].End();
        }

        if (position < Yieldables.Length)
        {
            // If the next clip is AutoAfter, it plays right away in a nested step. Moving is
            // cleared first because the nested moveNext returns early while it is set. In the
            // example above, clip 2 plays and position stops at 3.
            if (position >= 0 && Yieldables[position].triggerType == AnimateTriggerType.AutoAfter)
            {
                Moving = false;
                run = moveNext();
                yield return run;
            }
        }

        Detective();

        yield return null;

        run = null;
        Moving = false;
    }

    /// <summary>
    /// Steps back one clip, not one whole step, and resets and prepares that clip. Being an
    /// iterator, it does nothing until the caller runs it. From position 0 it goes to −1, which
    /// makes both flags false.
    /// </summary>
    public System.Collections.IEnumerator MoveForward()
    {
        position--;
        if (position >= 0 && position < Yieldables.Length)
        {
            var anim = Yieldables[position];
            anim.Reset();
            anim.Prepare();
        }
        Detective();

        yield return null;
    }

    /// <summary>
    /// 计算动画时长，使得动画可以随所有图层的动画长度结束
    /// </summary>
    /// <returns></returns>
    internal float GetLength()
    {
        var n = 0;
        List<IYieldableAnimateClip> frameYeidls;
        float length = 0;
        while (n < Yieldables.Length)
        {
            frameYeidls = new List<IYieldableAnimateClip>();
            frameYeidls.Add(Yieldables[n]);
            while (true)
            {
                n++;
                if (n >= Yieldables.Length)
                {
                    break;
                }
                if (Yieldables[n].triggerType != AnimateTriggerType.SameAsBefore)
                {
                    break;
                }
                frameYeidls.Add(Yieldables[n]);
            }
            length += this.GetMaxLength(frameYeidls);
            length += 0.25f;
        }
        return length;
    }

    /// <summary>
    /// 获取指定的一系列动画的长度（使的长度可以涵盖在全部动画播放时间内）
    /// </summary>
    /// <param name="iys"></param>
    /// <returns></returns>
    private float GetMaxLength(List<IYieldableAnimateClip> iys)
    {
        if (iys.Count == 0)
        {
            return 0;
        }
        // Sorts the list in place from longest to shortest Delay+Duration and reads the first
        // entry.
        iys.Sort(new Comparison<IYieldableAnimateClip>((x, y) => { return -(x.Delay + x.Duration).CompareTo(y.Delay + y.Duration); }));
        return iys[0].Delay + iys[0].Duration;
    }
}


/// <summary>
/// YieldableAnimateClip的一个分支实现，线性标准可以直接用于动画对象为MonoVision的情况
/// </summary>
public abstract class YieldableMVIAnimateClip : YieldableAnimateClip
{

    /// <summary>
    /// 结束动画时将执行的附加修饰命令
    /// </summary>
    protected abstract void OnFinishAnimate();

    /// <summary>
    /// Cached target item, filled in lazily by the Mvi getter.
    /// </summary>
    MonoVisionItem ___mvi;

    /// <summary>
    /// 动画对象
    /// </summary>
    protected MonoVisionItem Mvi
    {
        get
        {
            // Unity's bool conversion treats a destroyed object as missing, so a destroyed item is
            // looked up again by ItemUid. TargetType is set to a label that matches the item's
            // concrete type.
            if (!___mvi)
            {
                ___mvi = VisionObjectEnumerator.GetMVI(ItemUid);
                if (___mvi)
                {
                    if (___mvi is MonoVisionImage)
                    {
                        TargetType = "图像";

                    }
                    else if (___mvi is MonoVisionCanvas)
                    {
                        TargetType = "镜头";
                    }
                    else if (___mvi is MonoVisionText)
                    {
                        TargetType = "文本";
                    }
                    else if (___mvi is MonoVisionSVG)
                    {
                        TargetType = "形状";
                    }
                    else TargetType = "未知";

                }
                else
                {
                    TargetType = "对象丢失";
                    // When the UID has no item, the lookup is scheduled to run again later through
                    // CoroutineHelper.
                    CoroutineHelper.DoInLater(() => ___mvi = Mvi, 1);
                }


            }
            return ___mvi;
        }
    }
    public override bool CheckIfAnimateAvailable()
    {
        return Mvi && !Mvi.MarkAsDestroyed;
    }

    /// <summary>
    /// Reads and writes the item's own flag. With no item found, it reports true, and writes are
    /// dropped.
    /// </summary>
    public override bool isAnimating { get => Mvi ? Mvi.isAnimating : true; set { if (Mvi) Mvi.isAnimating = value; } }
    protected override void OnSetItemUID()
    {
        ___mvi = Mvi;
    }

    /// <summary>
    /// Gives up the item's manager slot only when this clip holds it, so the clip that now owns the
    /// item keeps it. isAnimating is cleared and OnAnimateQuit is raised even when no item was
    /// found.
    /// </summary>
    public override void End()
    {
        if (Mvi)
        {
            if (Mvi?.currentManaged == this)
            {
                Mvi.Prepare(null);
            }
            OnFinishAnimate();
        }
        isAnimating = false;
        OnAnimateQuit?.Invoke();
    }
}


/// <summary>
/// 可重复动画使用的YieldableAnimateClip
/// </summary>
public abstract class YieldAndLoopableAnimateClip : YieldableAnimateClip
{
    public int LoopTime { get; set; } = 1;
}
#endregion

#region 反射管理器
public class ReflectionManager
{

    /// <summary>
    /// Caches Type.GetType by name. A name that does not resolve is cached as null and returns null
    /// on later calls.
    /// </summary>
    static Dictionary<string, Type> ReflectionTypes = new Dictionary<string, Type>();
    public static System.Type GetType(string type)
    {
        if (!ReflectionTypes.ContainsKey(type))
        {
            ReflectionTypes.Add(type, Type.GetType(type));
        }
        return ReflectionTypes[type];
    }
}

#endregion

#region 分类
public class Category
{
    /// <summary>
    /// First item, or a default CategoryItem (null name, id 0, count 0) when the list is null or
    /// empty.
    /// </summary>
    public CategoryItem Default => GetDefault();
    public CategoryItem[] items;

    /// <summary>
    /// Returns names in item order, or null when items is null.
    /// </summary>
    public string[] GetNames()//获取分类名称
    {
        if (items == null)
            return null;
        string[] len = new string[items.Length];
        for (int i = 0; i < len.Length; i++)
            len[i] = items[i].name;
        return len;
    }
    /// <summary>
    /// Linear search that returns the first item with that id, or a default CategoryItem when none
    /// match. The name and Try variants follow the same first-match rule, and the Try variants
    /// report the result as a bool.
    /// </summary>
    public CategoryItem GetCategoryByID(int cname)
    {
        for (int i = 0; i < items.Length; i++)
            if (items[i].id.Equals(cname))
            {
                return items[i];
            }
        return default;
    }
    public CategoryItem GetDefault()
    {
        if (items != null && items.Length > 0)
            return items[0];


        return default;
    }
    public CategoryItem GetCategoryByName(string cname)
    {
        for (int i = 0; i < items.Length; i++)
            if (items[i].name.Equals(cname))
            {
                return items[i];
            }
        return default;
    }
    public bool TryGetCategoryByID(int cname, out CategoryItem category)
    {
        category = default;
        for (int i = 0; i < items.Length; i++)
            if (items[i].id.Equals(cname))
            {
                category = items[i];
                return true;
            }
        return false;
    }
    public bool TryGetCategoryByName(string cname, out CategoryItem category)
    {
        category = default;
        for (int i = 0; i < items.Length; i++)
            if (items[i].name.Equals(cname))
            {
                category = items[i];
                return true;
            }
        return false;
    }
    /// <summary>
    /// 通过url读取描述文件
    /// </summary>
    /// <param name="url">描述文件地址</param>
    /// <returns></returns>
    public static Category FromUrl(string url)
    {

        return DownloadHelper.GetCategory(url);
    }
}
/// <summary>
/// 简易词条，无数据项
/// </summary>
public struct CategoryItem
{
    /// <summary>
    /// 名称
    /// </summary>
    public string name { get; set; }
    /// <summary>
    /// ID
    /// </summary>
    public int id { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public int count { get; set; }
}
#endregion
