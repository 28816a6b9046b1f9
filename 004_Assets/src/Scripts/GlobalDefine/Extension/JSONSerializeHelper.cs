/*
 * Deep-copies an object by writing it to JSON with LitJson and reading it back, so only the
 * members LitJson maps survive. A null input returns default. The out overload turns any exception
 * into false and sets obj to default.
 */
using LitJson;

using System;

public static class SerializeHelper
{
    public static T SerializeClone<T>(this T origin) where T : new()
    {
        if (origin == null)
        {
            return default(T);
        }

        return JsonMapper.ToObject<T>(JsonMapper.ToJson(origin));
    }

    public static bool SerializeClone<T>(this T origin, out T obj) where T : new()
    {
        try
        {
            obj=origin.SerializeClone<T>();
            return true;
        }
#pragma warning disable CS0168 // 声明了变量“e”，但从不使用该变量。
        catch (Exception e)
#pragma warning restore CS0168 // 声明了变量“e”，但从不使用该变量。
        {
            obj=default(T);
            return false;
        }
       
    }
}
