using System;

namespace Vision.Config
{
    /// <summary>
    /// 编辑器配置中的一条翻译：英文名 Key 对应的中文 Words
    /// </summary>
    [Serializable]
    public class WordsTranslate
    {
        public string Key;
        public string Words;
    }
}
