/*
 * TimeoutException subtype that carries only the given message.
 */
using System;

/// <summary>
/// 舞台播放时等待（对象就绪、初始化）超时
/// </summary>
public class StagePlayerTimeOutException : TimeoutException
{
    public StagePlayerTimeOutException(string message) : base(message)
    {
    }
}
