/*
 * Parses a UTF-8 INI file and yields every key/value pair: global keys first, then each section's
 * keys in order. Section names are dropped, so the same key in two sections appears twice.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using IniParser.Parser;

namespace CalraRio.Common
{
    /// <summary>
    /// INI 文件读取：依次给出全局键和各节中的键值
    /// </summary>
    public class INI
    {
        /// <summary>
        /// As an iterator, it reads the file only when enumeration starts, and again on each new
        /// enumeration.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> ReadIni(string path)
        {
            var data = new IniDataParser().Parse(File.ReadAllText(path, Encoding.UTF8));
            foreach (var key in data.Global)
                yield return new KeyValuePair<string, string>(key.KeyName, key.Value);
            foreach (var section in data.Sections)
                foreach (var key in section.Keys)
                    yield return new KeyValuePair<string, string>(key.KeyName, key.Value);
        }
    }
}
