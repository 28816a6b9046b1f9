/*
 * Stores a locally resolved file in a StringFile as Base64 text, keyed by the raw bundle name
 * rather than an encoded one. CouldHandle saves the path in requestName, so Handle depends on it
 * being called first on the same instance.
 */
using System;
using UnityEngine;
using Vision.Manager;

public class ifsf_LocalResourceFileHandler : IFsvStringFileHandler
{
    private string requestName;
    public bool CouldHandle(string bundleName)
    {
        return LocalResourceManager.TryRequestFile(bundleName, out requestName);
    }

    public bool Handle(StringFile sf, string bundleName)
    {
        try
        {
            if (!sf.Contains(bundleName))
            { 
                sf.AddPlain(bundleName, Convert.ToBase64String(System.IO.File.ReadAllBytes(requestName)));
                return true;
            }
            else 
            {
                return true;
            }
        }
        catch
        {
            return false;
        }
    }
}
