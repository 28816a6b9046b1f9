/*
 * Gathers the project's built-in fonts and hands them to FontManager at startup. In the editor,
 * Unity's Reset callback fills two serialized arrays with every TextMeshPro font asset and every
 * Unity Font found under Resources, each sorted by name. At runtime RegisterFontToSystem(Action)
 * runs as a coroutine. It waits until FontManager reports initialization, registers the Unity
 * fonts one per frame and reads name fallbacks from an INI file. It then invokes the callback and
 * nulls both arrays, so it is meant to run once per component.
 */
using CalraRio.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// 内置字体资源，启动时注册到字体系统
/// </summary>
public class BuildinAssets : MonoBehaviour
{
    public BuildInFonts[] AllBuildinFonts;
    public UnityBuildInFonts[] AllBuildinUnityFonts;

    private void Reset()
    {
        // An empty path loads every asset of this type from all Resources folders. CNSupport
        // starts false for each entry and has to be set by hand in the inspector.
        TMP_FontAsset[] tmpFonts = Resources.LoadAll<TMP_FontAsset>("");
        List<BuildInFonts> fonts = new List<BuildInFonts>();
        for (int i = 0; i < tmpFonts.Length; i++)
        {
            fonts.Add(new BuildInFonts { FontName = tmpFonts[i].name, CNSupport = false, fontFile = tmpFonts[i] });
            LogProcees((i + 1f) / tmpFonts.Length, tmpFonts[i].name, "Vision Font");
        }
        // Sorting by name makes the inspector order independent of load order. string.CompareTo is
        // culture-sensitive.
        fonts.Sort(new tmpCompare());
        AllBuildinFonts = fonts.ToArray();

        Font[] unityFonts = Resources.LoadAll<Font>("");
        List<UnityBuildInFonts> uFonts = new List<UnityBuildInFonts>();
        for (int i = 0; i < unityFonts.Length; i++)
        {
            uFonts.Add(new UnityBuildInFonts { FontName = unityFonts[i].name, CNSupport = false, fontFile = unityFonts[i] });
            LogProcees((i + 1f) / unityFonts.Length, unityFonts[i].name, "Unity Font");
        }
        uFonts.Sort(new tmpUnityCompare());
        AllBuildinUnityFonts = uFonts.ToArray();
    }

    private void LogProcees(float progress, string message, string title)
    {
    }

    public IEnumerator RegisterFontToSystem(Action onfinished)
    {
        // Yielding the inner enumerator runs it as a nested coroutine, so the callback fires only
        // after registration and fallback loading finish.
        yield return RegisterFontToSystem();
        onfinished?.Invoke();
        // Both arrays are released after use, so a later call would find no font list.
        AllBuildinFonts = null;
        AllBuildinUnityFonts = null;
    }

    private IEnumerator RegisterFontToSystem()
    {
        // Registration cannot start before FontManager finishes its own setup, and the check
        // repeats once per frame.
        while (!FontManager.InitFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        int index = 0;
        foreach (var font in AllBuildinUnityFonts)
        {
            FontManager.RegisterFont(font);
            index++;
            // Spreading registrations over frames keeps a long font list from stalling a single
            // frame.
            yield return new WaitForEndOfFrame();
        }
        if (index != 0)
        {
            Debug.Log(string.Format("has Register {0} fonts", index));
        }
        // The relative name resolves against the process working directory. When the file is
        // absent, no fallbacks are added.
        string fallbackCfg = "FontRequestFallBack.cfg";
        if (File.Exists(fallbackCfg))
        {
            foreach (var kv in HinxSingleton<INI>.singleton.ReadIni(fallbackCfg))
            {
                FontManager.NamesFallBack.Add(kv.Key, kv.Value);
            }
        }
        index = 0;
        // Counts the TMP fonts whose IsFallBackFonts flag is off and logs the running count for
        // each.
        for (int i = 0; i < AllBuildinFonts.Length; i++)
        {
            if (!AllBuildinFonts[i].IsFallBackFonts)
            {
                index++;
                Debug.Log(string.Format("Wanna Register {0} fonts", index));
            }
        }
    }

    private class tmpCompare : IComparer<BuildInFonts>
    {
        public int Compare(BuildInFonts x, BuildInFonts y) => x.FontName.CompareTo(y.FontName);
    }

    private class tmpUnityCompare : IComparer<UnityBuildInFonts>
    {
        public int Compare(UnityBuildInFonts x, UnityBuildInFonts y) => x.FontName.CompareTo(y.FontName);
    }
}

[Serializable]
public class BuildInFonts
{
    public string FontName;
    public TMP_FontAsset fontFile;
    public bool CNSupport;
    public bool IsFallBackFonts;
}

[Serializable]
public class UnityBuildInFonts
{
    public string FontName;
    public Font fontFile;
    public bool CNSupport;
    public bool IsFallBackFonts;
}

[Serializable]
public class BuildinShader
{
    public string ShaderName;
    public Shader ShaderFile;
}
