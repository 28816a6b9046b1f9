/*
 * Maps a config name to a ConfigFile, loading each file once and returning the same instance on
 * later lookups. The lock guards the cache across threads.
 */
using System.Collections.Generic;
using System.IO;

namespace CalraRio.IO.Configuration
{
    /// <summary>
    /// 程序的配置集合：按名称取得配置文件（Config/名称.ini）
    /// </summary>
    public class Config
    {
        const string folder = "Config";
        readonly Dictionary<string, ConfigFile> files = new Dictionary<string, ConfigFile>();

        public ConfigFile this[string name]
        {
            get
            {
                lock (files)
                {
                    if (!files.TryGetValue(name, out var file))
                        files.Add(name, file = new ConfigFile(Path.Combine(folder, name + ".ini")));
                    return file;
                }
            }
        }
    }
}
