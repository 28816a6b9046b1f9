/*
 * Abstract base for settings kept in one section of an INI file. Subclasses supply config and
 * Section and implement Save and Restore with Read, Write and the static parser delegates. Every
 * access goes through config with the current Section, so both must be set first.
 */
using System;

using UnityEngine;
using CalraRio.Unity.Common;

public abstract class ConfigIni
{
    protected IniFile config;

    public string fileName { get; set; }
    protected string Section
    {
        get;
        set;
    }

    public abstract void Save();
    public abstract void Restore();

    protected virtual void Read<T>(string Key, ref T obj, Func<string, T> converter)
    {
        this.config.Read(Key, ref obj, converter, Section);
    }
    protected virtual void Write(string Key, object Value)
    {
        this.config.Write(Key, Value, Section);
    }

    public void WriteZ(string key, object value)
    {
        config.Write(key, value, Section);
    }

    public string Read(string key)
    {
        return config.Read(key, Section);
    }

    /// <summary>
    /// Parsers for Read: float, int and bool parsing throw on malformed text, and strbs passes the
    /// text through unchanged.
    /// </summary>
    protected static Func<string, float> flbs = float.Parse;
    protected static Func<string, int> intbs = int.Parse;
    protected static Func<string, bool> boolbs = bool.Parse;
    protected static Func<string, Vector2> v2bs = MonoHelper.ParseToVector2;
    protected static Func<string, string> strbs = str => str;
}
