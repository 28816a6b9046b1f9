/// <summary>
/// 舞台播放动画时输出日志的地方
/// </summary>
public interface IAnimateLogProvider
{
    /// <summary>
    /// Each method takes an object, so callers can pass any value, not only strings.
    /// </summary>
    void log(object log);
    void logError(object error);
    void logWarming(object warming);
}
