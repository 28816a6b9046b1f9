/*
 * Plain data classes describing fonts; FontFamily is marked Serializable, and
 * FontFamilyMediaInfo's constructor creates an empty FamilyNames dictionary so it is ready to
 * fill.
 */
using System;
using System.Collections.Generic;
using ZFBrowserList;
using CalraRio.Security;

namespace Evravel
{
    [System.Serializable]
    public class FontFamily
    {
        public string FamilyName;
        public string ObsolutePath;
        public string FileHash;
        public bool ChineseSupport;
        public string LangTags; //语言标签
        public string Styles;//风格标签,支持的字风格标签. 斜体,粗体,
    }
    public class FontFamilyMediaInfo
    {
        public string Source;
        public Dictionary<string, string> FamilyNames;
        public string FamilyName;
        public FontFamilyMediaInfo(){
            FamilyNames = new Dictionary<string, string>();
        }
    }
}
