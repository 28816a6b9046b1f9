/*
 * Pairs one section's key collection with its owning file; the indexer makes a ConfigValue for any
 * key without checking that the key exists.
 */
using IniParser.Model;

namespace CalraRio.IO.Configuration
{
    /// <summary>
    /// 配置文件中的一节
    /// </summary>
    public class ConfigSection
    {
        internal ConfigFile File { get; }
        internal KeyDataCollection Keys { get; }

        internal ConfigSection(ConfigFile file, KeyDataCollection keys)
        {
            File = file;
            Keys = keys;
        }

        /// <summary>
        /// 节中的一项，不存在时为空值
        /// </summary>
        public ConfigValue this[string key] => new ConfigValue(this, key);
    }
}
