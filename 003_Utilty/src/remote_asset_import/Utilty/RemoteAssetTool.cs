/*
 * Downloads files by URL into a temp-folder cache named by the SHA-1 hex of the URL, then loads
 * them as asset bundles or textures. GetRemoteAssetAsync checks the cache, downloads into a
 * uniquely named .part file, moves it into place and passes an Asset holding the path to a
 * callback. AssetLib records finished downloads per URL. AssetLibTexture runs its coroutines on
 * the CorHelper object and reports state through a TRes the caller polls. Progress and error
 * messages go to the AyncLogHandler delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Holds only the cached file path. Each GetStream call opens a new FileStream, and File.Open
/// throws if the file is missing.
/// </summary>
public struct Asset
{
    private string referenceFileName;

    public Asset(string savefile)
    {
        this.referenceFileName = savefile;
    }


    public Stream GetStream() 
    {
        return File.Open(referenceFileName, FileMode.Open);
    }

    public AssetBundleCreateRequest GetBundleAsync()
    {
        return AssetBundle.LoadFromStreamAsync(GetStream());
    }

    public AssetBundle GetBundle()
    {
        return AssetBundle.LoadFromStream(GetStream());
    }

    public string GetFileName() => referenceFileName;

    
}

public class RemoteAssetUtil
{
    public static string AppName = "Vision3D";

    public static string RootCacheFolder
    {
        get {
           
            return GetDefaultcachePath();
        }
    }

    /// <summary>
    /// Uses the bare hash as the file name, with no subfolder, unlike GetRemoteAssetAsync.
    /// </summary>
    public static Asset GetRemoteAsset(string destinate)
    {

        string cachePath = RootCacheFolder;
        if (!Directory.Exists(cachePath))
        {
            Directory.CreateDirectory(cachePath);
        }
        string newDestinate = GetRequestName(destinate);
        string savefile = Path.Combine(cachePath, newDestinate);
        if (!File.Exists(savefile))
        {
            DownloadAndSaveFile(destinate, savefile);
        }
        return new Asset(savefile);
    }
    public static IEnumerator GetRemoteAssetAsync(string destinate,AyncLogHandler loger,Action<Asset> Onfinished)
    {
        yield return null;
        string cachePath = RootCacheFolder;
        if (!Directory.Exists(cachePath))
        {
            Directory.CreateDirectory(cachePath);
        }
        string newDestinate = GetRequestName(destinate);
       
        // Moves the first two hex characters into a subfolder, so a hash starting "3f9a" gives
        // "3f\9a…".
        string savefile = Path.Combine(cachePath, newDestinate.Insert(2, "\\"));
        action callback = () => Onfinished.Invoke(new Asset(savefile));
        
        FileInfo fi = new FileInfo(savefile);
        // A zero-length file counts as missing, so an empty cache entry is downloaded again.
        if (!fi.Exists || fi.Length == 0)
        {
            yield return DownloadAndSaveFileAsync(destinate, savefile, callback, loger.setprogress, loger.networkErr);
        }
        else
        {
            callback();
        }
        
    }

    static IEnumerator DownloadAndSaveFileAsync(string url, string savefile, action finish,Action<float> setprogress, action_s networkErr)
    {
        UnityWebRequest request = new UnityWebRequest(url);
        // The GUID in "N" format makes each .part name unique, so two downloads of the same URL
        // never write the same temp file.
        string part = savefile + "." + Guid.NewGuid().ToString("N") + ".part";
        DownloadHandlerFile handlerFile = new DownloadHandlerFile(part);
        request.downloadHandler = handlerFile;
        var operation = request.SendWebRequest();
        while (!operation.isDone)
        {
            setprogress(operation.progress);

            yield return new WaitForEndOfFrame();
        }
        // Only the first matching error is reported, and finish is skipped, so Onfinished never
        // runs after a failure.
        if (request.isHttpError)
        {
            networkErr?.Invoke("HTTP错误");
        }
        else if (request.isNetworkError)
        {
            networkErr?.Invoke("网络出错");
        }else if(!string.IsNullOrEmpty(request.error))
        {
            networkErr?.Invoke(request.error);
        }
        else
        {
            // If another download already filled savefile, that file is kept and this .part is
            // discarded.
            if (!File.Exists(savefile) || new FileInfo(savefile).Length == 0)
            {
                File.Delete(savefile);
                File.Move(part, savefile);
            }
            finish();
        }
        // Runs on both success and failure. After a successful Move the .part path no longer
        // exists, and File.Delete does not throw for a missing file.
        File.Delete(part);

         yield return null;
    }

    static string GetDefaultcachePath()
    {
       // For example, <temp>/Vision3D/Cache.
       return Path.Combine(Path.GetTempPath(),AppName,"Cache");
    }


     static void DownloadAndSaveFile(string url, string savefile)
    {
        UnityWebRequest request = new UnityWebRequest();
        request.url = url;
       
    }
   
    /// <summary>
    /// SHA-1 gives 20 bytes and "x2" writes each as two lowercase hex digits, so every name is 40
    /// characters and one URL always maps to the same name.
    /// </summary>
    static string GetRequestName(string destinate)
    {
        byte[] results = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(destinate));
        var sb = new StringBuilder();

        for (int i = 0; i < results.Length; i++)
        {
            sb.Append(results[i].ToString("x2"));
        }

        return sb.ToString();
   
    }
}

public abstract class AssetLib<T>
{
    protected Dictionary<string, Asset> assetLib;

    public abstract T GetT(string addr);


    public abstract Func<TRes> GetTAsync(string addr,AyncLogHandler loger);

    protected AssetLib()
    {
        assetLib = new Dictionary<string, Asset>();
    }

    /// <summary>
    /// The callback checks the key again because two coroutines for one URL can both pass the first
    /// check before either finishes.
    /// </summary>
    protected IEnumerator DownloadAssetToLocal(string url, AyncLogHandler loger)
    {
        yield return null;
        if(assetLib.ContainsKey(url))
        {
            yield break;
        }
        
        yield return RemoteAssetUtil.GetRemoteAssetAsync(url, loger, (Asset ass)=>
        {
            if (!assetLib.ContainsKey(url)) assetLib.Add(url, ass );
        });
    }

    /// <summary>
    /// The coroutine writes this and the caller reads it. Complete becomes true on success and on
    /// failure, so read noerror as well.
    /// </summary>
    public class TRes
    {
        public T value;
        public bool Complete;
        public float Progress;
        public bool noerror;
    }


}




/// <summary>
/// setprogress is called without a null check in both download loops, so it must be set; networkErr
/// is null-checked.
/// </summary>
public class AyncLogHandler
{
    public Action<float> setprogress;
    public action_s networkErr;
}
internal class CorHelper : MonoBehaviour
{
    static CorHelper instance;
    public static CorHelper Singleton
    {
        get
        {

            // Unity's bool check is also false for a destroyed object, so a new helper GameObject
            // is created after destruction too.
            if (!instance)
            {
                instance = new GameObject("[CoroutineHelper]").AddComponent<CorHelper>();
            }
            return instance;
        }

    }
}

public partial class AssetLibTexture : AssetLib<Texture>
{

    private Dictionary<string, Texture> m_Map;

    public AssetLibTexture():base()
    {
       
        m_Map = new Dictionary<string, Texture>();
    }


    public override Texture GetT(string addr)
    {
        if (!m_Map.ContainsKey(addr))
        {
            CreateAsset(addr);
            
        }
        return m_Map[addr];
    }

    /// <summary>
    /// Returns a closure over one TRes that the caller polls until Complete. An address already in
    /// m_Map gives a completed result at once.
    /// </summary>
    public override Func<TRes> GetTAsync(string addr, AyncLogHandler loger)
    {
        var res = new TRes();
        Func<TRes> result = () => res;
        if (m_Map.ContainsKey(addr))
        {
            res.value = m_Map[addr];
            res.Complete = true;
            res.noerror = true;
            return result;
        }
        var corFunc = DownloadAssetAsync(addr,res,loger);
        CorHelper.Singleton.StartCoroutine(corFunc);  
        return result;
    }

   
    private IEnumerator DownloadAssetAsync(string url, TRes res,AyncLogHandler loger)
    {
        yield return null;
 
        if(!assetLib.ContainsKey(url))
        {
            yield return DownloadAssetToLocal(url,loger);
        }
        // A failed download never calls the AssetLib callback, so the missing key marks this
        // request complete with noerror false.
        if (!assetLib.ContainsKey(url))
        {
            res.Complete = true;
            res.noerror = false;
            yield break;
        }
        // Reads the cached file back through a file URL so UnityWebRequestTexture can decode it.
        string filepath = "file:///" + assetLib[url].GetFileName();
        var rq = UnityWebRequestTexture.GetTexture(filepath);
        var reqOP = rq.SendWebRequest();
        while(!reqOP.isDone)
        {
            res.Progress = reqOP.progress;
            loger.setprogress(reqOP.progress);
            yield return new WaitForEndOfFrame();
        }
        res.Complete = true;
        res.noerror = !(rq.isNetworkError || rq.isHttpError);
        // value is assigned even when noerror is false.
        res.value = DownloadHandlerTexture.GetContent(rq);
    }

    private void CreateAssetAsync(string addr)
    {
       
    }
}
