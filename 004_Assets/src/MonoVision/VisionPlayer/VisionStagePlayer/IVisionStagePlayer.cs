using System;

/// <summary>
/// Stage player contract. The callback properties are write-only, so handlers cannot be read back
/// or combined through this interface.
/// </summary>
public interface IVisionStagePlayer
{
    /// <summary>
    /// 自动播放
    /// </summary>
    bool AutoPlay { get; set; }
    /// <summary>
    /// 准备就绪事件
    /// </summary>
    Action OnPrepared { set; }
    /// <summary>
    /// 播放结束事件
    /// </summary>
    Action OnEndPlay { set; }
    /// <summary>
    /// 加载场景，然后等待播放
    /// </summary>
    void GetReady();
    /// <summary>
    /// 播放
    /// </summary>
    void Play();
    /// <summary>
    /// 结束此场景
    /// </summary>
    void Quit();
    /// <summary>
    /// 下一页
    /// </summary>
    void MoveNext();
    /// <summary>
    /// 上一页
    /// </summary>
    void MoveReverse();
    /// <summary>
    /// 跳转页面
    /// </summary>
    void Jump(int page);
}
