/*
 * Holds one INI file in memory: it is read as UTF-8 when constructed, or is empty if the file is
 * missing. Sections are reached through the indexer, and changes stay in memory until Flush writes
 * them.
 */
using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace CalraRio.IO.Configuration
{
    /// <summary>
    /// 一个INI格式的配置文件，按节取得配置
    /// </summary>
    public class ConfigFile
    {
        readonly IniData data;
        internal string Path { get; }

        internal ConfigFile(string path)
        {
            Path = path;
            data = File.Exists(path) ? new FileIniDataParser().ReadFile(path, Encoding.UTF8) : new IniData();
        }

        public ConfigSection this[string section]
        {
            get
            {
                // Looking up a missing section adds it empty, so even a read changes what Flush
                // writes.
                if (!data.Sections.ContainsSection(section))
                    data.Sections.AddSection(section);
                // Each call makes a new wrapper over the same key collection, so edits through any
                // wrapper land in data.
                return new ConfigSection(this, data[section]);
            }
        }

        /// <summary>
        /// 把改动写回文件
        /// </summary>
        public void Flush()
        {
            var folder = System.IO.Path.GetDirectoryName(Path);
            // A bare file name has no folder, so no directory is created.
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            lock (data)
                new FileIniDataParser().WriteFile(Path, data, new UTF8Encoding(false));
        }
    }
}
