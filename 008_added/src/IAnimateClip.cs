using System;

/// <summary>
/// 旧的动画片段（已由 IYieldableAnimateClip 取代）：准备、播放、结束，由舞台按 CanPlay 依次播放。
/// </summary>
public interface IAnimateClip
{
    bool Prepared { get; }
    bool Finished { get; }
    bool isPlaying { get; }
    Action OnAnimateQuit { get; set; }
    bool CanPlay();
    void Prepare();
    void Play();
    void Finish();
}
