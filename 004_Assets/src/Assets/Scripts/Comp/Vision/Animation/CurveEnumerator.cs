/*
 * Loads named animation curves from the JSON file at the relative path Managed/AnimateData and
 * exposes them through dictionary and collection interfaces. CurveEnumerator reads the file once
 * in its constructor, into both a pair array and a name-to-curve dictionary. Lookups go through
 * the dictionary, while Count and Contains(CurvePair) go through the array. CurveEnumeratorSetting
 * is a component that loads the same file into Curves on Start and writes that array back on
 * OnDisable. CurvePair is the serialized name-and-curve element of the file.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LitJson;
using System;
using System.Collections;

public class CurveEnumerator : ICollection<CurvePair>, IEnumerable<CurvePair>,IEnumerable, IDictionary<string, AnimationCurve>, ICollection<KeyValuePair<string, AnimationCurve>>, IEnumerable<KeyValuePair<string, AnimationCurve>>
{
    Dictionary<string, AnimationCurve> m_Dicts;

    public int Count { get { return Pairs.Length; } }

    public bool IsReadOnly { get { return true; } }

    public ICollection<string> Keys
    {
        get { return m_Dicts.Keys; }
    }

    public ICollection<AnimationCurve> Values
    {
        get { return m_Dicts.Values; }
    }

    /// <summary>
    /// The relative path resolves against the process working directory. A missing file leaves both
    /// stores empty instead of failing.
    /// </summary>
    public CurveEnumerator()
    {
        string fname = "Managed/AnimateData";
        m_Dicts = new Dictionary<string, AnimationCurve>();
        if (File.Exists(fname))
        {
            string cfg = File.ReadAllText(fname);
            Pairs = LitJson.JsonMapper.ToObject<CurvePair[]>(cfg);
            for (int i = 0; i < Pairs.Length; i++)
            {
                // Dictionary.Add throws on a repeated key, so two entries with the same Name make
                // construction fail.
                m_Dicts.Add(Pairs[i].Name, Pairs[i].Curve);
            }
        }
        else
        {
            Pairs = new CurvePair[0];
        }
    }

    /// <summary>
    /// The setter writes only the dictionary, so Count, which reads Pairs, does not change.
    /// </summary>
    public AnimationCurve this[string key] { get => m_Dicts[key]; set => m_Dicts[key] = value; }

    CurvePair[] Pairs;

    public bool Contains(CurvePair item)
    {
        for (int i = 0; i < Pairs.Length; i++)
        {
            if (Pairs[i].Name.Equals(item.Name))
            {
                return true;
            }
        }
        return false;
    }

    public bool ContainsKey(string key)
    {
        return Keys.Contains(key);
    }

    public bool TryGetValue(string key, out AnimationCurve value)
    {
        return m_Dicts.TryGetValue(key, out value);
    }

    public bool Contains(KeyValuePair<string, AnimationCurve> item)
    {
        return m_Dicts.ContainsKey(item.Key);
    }

    [Obsolete]
    public bool Remove(CurvePair item)
    {
        return false;
    }

    [Obsolete]
    public bool Remove(string key)
    {
        return false;
    }

    [Obsolete]
    public void Add(KeyValuePair<string, AnimationCurve> item)
    {
    }

    [Obsolete]
    public void CopyTo(KeyValuePair<string, AnimationCurve>[] array, int arrayIndex)
    {

    }

    [Obsolete]
    public bool Remove(KeyValuePair<string, AnimationCurve> item)
    {

        return false;
    }

    [Obsolete]
    IEnumerator IEnumerable.GetEnumerator()
    {
        return null;
    }

    [Obsolete]
    public void Add(string key, AnimationCurve value)
    {
    }

    [Obsolete]

    public void Add(CurvePair item)
    {
    }

    [Obsolete]
    public void Clear()
    {
    
    }

    [Obsolete]
    public void CopyTo(CurvePair[] array, int arrayIndex)
    {
    }

    [Obsolete]
    public IEnumerator<CurvePair> GetEnumerator()
    {
        return null;
    }

    [Obsolete]
    IEnumerator<KeyValuePair<string, AnimationCurve>> IEnumerable<KeyValuePair<string, AnimationCurve>>.GetEnumerator()
    {
        return null;
    }
}

public class CurveEnumeratorSetting : MonoBehaviour
{
    string fname = "Managed/AnimateData";
    public CurvePair[] Curves;

    private void Reset()
    {
    }

    
    void Start()
    {
        ReadConfigFromFile();
        // After the file is loaded, each key of VisionApp.Curves is logged.
        foreach (var item in VisionApp.Curves.Keys)
        {
            Debug.Log(item);
        }
    }

    private void ReadConfigFromFile()
    {
        if (File.Exists(fname))
        {
            string cfg = File.ReadAllText(fname);
            Curves = LitJson.JsonMapper.ToObject<CurvePair[]>(cfg);
            Debug.Log(Curves.Length);
        }
        else
        {
            Debug.LogWarning("Missing cfg file");
        }
    }
    /// <summary>
    /// Whatever Curves holds when the component is disabled overwrites the file, including
    /// Inspector edits. If the file was missing at Start, the serialized array is what gets
    /// written.
    /// </summary>
    private void OnDisable()
    {
        string cfg = LitJson.JsonMapper.ToJson(Curves);
        File.WriteAllText(fname, cfg);
        Debug.Log(Curves.Length);
    }
}

[Serializable]
public class CurvePair
{
    public string Name;
    public AnimationCurve Curve;
}
