/*
 * Checks at startup that both local databases respond, by reading fonts from one and finding table
 * _cfg in the other. Success sets LocalVerify. Any failure is logged and leaves it false, so
 * callers waiting on it must handle that case.
 */
using System;
using UnityEngine;

/// <summary>
/// 启动时在后台线程上打开并检查本地数据库：历史记录库（history.db，objectDao）与本地资源库（dataPlain.db，SQLDAO）。
/// ApplicationLauncher 等到 LocalVerify 为真才继续启动。
/// </summary>
public static class tDB
{
    /// <summary>
    /// 本地数据库已可用
    /// </summary>
    public static bool LocalVerify { get; private set; }

    /// <summary>
    /// 线程入口
    /// </summary>
    public static void Main()
    {
        try
        {
            // The result is discarded; the call only shows that the history store can be queried.
            objectDao.Get<FontFile>();
            if (!SQLDAO.ExistTable("_cfg"))
                throw new Exception("dataPlain.db has no table _cfg");
            LocalVerify = true;
        }
        catch (Exception e)
        {
            Debug.LogError("本地数据库不可用: " + e);
        }
    }
}
