/*
 * A handle of section and key: every read looks the key up again, and Set changes only the
 * in-memory data.
 */
using System;
using System.Globalization;

namespace CalraRio.IO.Configuration
{
    /// <summary>
    /// 配置节中的一项：读作字符串或数值，Set 写入（写回文件要调用 ConfigFile.Flush）
    /// </summary>
    public struct ConfigValue
    {
        readonly ConfigSection section;
        readonly string key;

        internal ConfigValue(ConfigSection section, string key)
        {
            this.section = section;
            this.key = key;
        }

        /// <summary>
        /// 项的值，不存在时为 null
        /// </summary>
        public string Value => section.Keys[key];

        public void Set(object value)
        {
            // Booleans become lowercase "true"/"false"; everything else is converted with the
            // invariant culture, so 1.5f is stored as "1.5" in any locale.
            section.Keys[key] = value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int ToInt()
        {
            // A missing or unparsable value gives 0, because TryParse leaves 0 when it fails;
            // ToSingle works the same way.
            int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i);
            return i;
        }

        public float ToSingle()
        {
            float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f);
            return f;
        }

        public static implicit operator string(ConfigValue value) => value.Value;

        public override string ToString() => Value;
    }
}
