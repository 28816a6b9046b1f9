/*
 * Holds a skybox material with its SkyboxInfo, a thumbnail and a reference file path, and loads
 * the material on demand. The blocking Skybox getter reads the reference file as JSON and decodes
 * the base64 asset bundle inside it. The async path first tries the info's own bundle data and
 * then a local or downloaded bundle file, continuing only while no material is set. Entries made
 * from requests are cached per URL in a static map, so repeated requests share one instance. The
 * class is marked obsolete as an error, so any code outside it that uses the class does not
 * compile.
 */
using CalraRio.Unity;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Vision.Tools;
using UNIT = UnityEngine;

[Obsolete("不在使用此类存储天空盒子的数据",true)]
public class SkyboxData
{
    public SkyboxInfo SkyInfo { get; private set; }
    public bool isloading { get; private set; }
    public float LoadingProgress { get; private set; }
    protected string ReferenceFile { get; private set; }
    public UnityEngine.Texture2D Thumbnail { get; private set; }

    private static Dictionary<string, SkyboxData> maponline = new Dictionary<string, SkyboxData>();

    /// <summary>
    /// Loaded is true while a material is held; Unity's object test also treats a destroyed
    /// material as not loaded.
    /// </summary>
    public bool Loaded { get { return _skybox; } } 
    private UnityEngine.Material _skybox { get; set; }
    public UnityEngine.Material Skybox
    {
        get
        {
            if(!Loaded)
            { 
                // Falls back to a blocking load from the reference file the first time the getter
                // is read.
                _skybox = LoadSkybox();
            }
            return _skybox;
        }
    }

    [Obsolete("using  AssetsUtility.LoadDefaultSkyboxMaterial instead")]
    public static SkyboxData Default { get;  internal set; }

    [Obsolete("不再使用,因为此方法耗费资源比较多")]
    public SkyboxData(string fileName,UNIT.Texture2D t2d)
    {
        Thumbnail = t2d;
        ReferenceFile = fileName;
        string json = File.ReadAllText(ReferenceFile);
        SkyInfo = JsonMapper.ToObject<SkyboxInfo>(json);
        // The bundle data is dropped after parsing, so only the descriptive fields stay in memory.
        SkyInfo.AssetsBundleData = string.Empty;
    }

    public void SetThumbnailData(byte[] data)
    { 
        // LoadImage replaces the 1 by 1 size with the decoded image's own size.
        UNIT.Texture2D tex = new UNIT.Texture2D(1, 1);
        UNIT.ImageConversion.LoadImage(tex, data);
        Thumbnail = tex; 
    }

    internal SkyboxData(UNIT.Material skyMat, UNIT.Texture2D t)
    {
        _skybox = skyMat;
        Thumbnail = t; 
        SkyInfo = new SkyboxInfo()
        {
            AssetsBundleData = string.Empty,
            ThumbnailData = string.Empty,
            fileName = "__BUILDIN_DATA_SKYBOX_MAT_DEFAULT",
            Name = "默认"
        };
        LoadingProgress = 1f;
    }

    [Obsolete("Using Async instead.")]
    internal void config(byte[] data, GraphicAssetsRequest request)
    {
        UNIT.AssetBundle bundle = UNIT.AssetBundle.LoadFromMemory(data); 
        UNIT.Material[] mats = bundle.LoadAllAssets<UNIT.Material>();
        bundle.Unload(false);
        _skybox = mats != null ? mats[0] : null;
        // Stores the raw bundle bytes as base64 in the info, so TryFromInfo can load the material
        // later without the file.
        SkyInfo.AssetsBundleData = Convert.ToBase64String(data);
    }

    [Obsolete("SkyboxData Is an obsolute class , load skybox from file directly insteal")]
    internal void AsyncConfigAndEditorSetData(byte[] data, GraphicAssetsRequest request, action onfinish)
    {
        CoroutineHelper.PushCoroutine(m_AsyncConfigAndEditorSetData(data, request, onfinish));
    }

    [Obsolete("SkyboxData Is an obsolute class , load skybox from file directly insteal")]
    private IEnumerator m_AsyncConfigAndEditorSetData(byte[] data, GraphicAssetsRequest request, action onfinish)
    {
        // Shows the loading block while the bundle loads; both exits turn it off and run onfinish,
        // including the exit taken when no bundle could be created.
        LoadingBlock.SetOn("资源加载中。");
        UNIT.AssetBundleCreateRequest bundleLoader = UNIT.AssetBundle.LoadFromMemoryAsync(data);
        yield return bundleLoader;
        UNIT.AssetBundle bundle = bundleLoader.assetBundle;
        if (bundle == null)
        {
            LoadingBlock.SetOff("");
            onfinish?.Invoke();
            yield break;
        }
        UNIT.Material[] mats = bundle.LoadAllAssets<UNIT.Material>();
        bundle.Unload(false);
        _skybox = mats != null ? mats[0] : null;
        SkyInfo.AssetsBundleData = Convert.ToBase64String(data);
        VisionApp.Editor.SetSkybox(this);
        LoadingBlock.SetOff("");
        onfinish?.Invoke();
    }

    public SkyboxData(string fullName, SkyboxInfo skyinf)
    {
        ReferenceFile = fullName;
        SkyInfo = skyinf;
        skyinf = null;
        string data = SkyInfo.ThumbnailData;
        // Both payload fields are cleared after the thumbnail string is read, and because the
        // passed SkyboxInfo is kept by reference, the caller's object loses them too.
        SkyInfo.AssetsBundleData = string.Empty;
        SkyInfo.ThumbnailData    = string.Empty;
        isloading = false;
        LoadingProgress = 0;
        if (!string.IsNullOrEmpty(data))
        {
            byte[] fData = Convert.FromBase64String(data);
            Texture2D t2d = new Texture2D(1, 1);
            ImageConversion.LoadImage(t2d, fData);
            // Images wider than 250 pixels are replaced by the output of
            // ThumbnailTools.GetByteArrayThumbnailData called with 240 and JPG; narrower images
            // are used as decoded.
            if(t2d.width > 250)
            {
                t2d = new Texture2D(1, 1);
                ImageConversion.LoadImage(t2d,ThumbnailTools.GetByteArrayThumbnailData(fData,240,ThumbnailTools.Format.JPG));
            }
            Thumbnail = GameObject.Instantiate(t2d);
            GameObject.Destroy(t2d);
        }
    }
    public SkyboxData()
    {

    }

    internal static SkyboxData CreateFrom(GraphicAssetsRequest request)
    {
        // Keeps one instance per request URL: the first call creates an empty shell named after
        // the request title, and later calls return that same object.
        if(!maponline.ContainsKey(request.url))
        {
            SkyboxData box            = new SkyboxData();
            box.isloading             = false;
            box.LoadingProgress       = 0;
            box.ReferenceFile         = request.url ;
            box.Thumbnail             = null;
            box.SkyInfo               = new SkyboxInfo()
            {
                AssetsBundleData = string.Empty,
                ThumbnailData    = string.Empty,
                fileName         = string.Empty,
                Name             = request.title
            };
            maponline.Add(request.url, box);
        }
        return maponline[request.url];
    }

    private Material LoadSkybox()
    {
        string json = File.ReadAllText(ReferenceFile);
        SkyInfo = JsonMapper.ToObject<SkyboxInfo>(json);
        AssetBundle bundle = AssetBundle.LoadFromMemory(Convert.FromBase64String(SkyInfo.AssetsBundleData));
        Material[] mats = bundle.LoadAllAssets<Material>();
        bundle.Unload(false);
        return mats[0];
    }

    public void LoadSkyboxAsync(Action<UnityEngine.Material> callback)
    { 
        // A material that is already held goes straight to the callback; otherwise loading runs as
        // a coroutine.
        if (Loaded)
        {
            callback(_skybox);
            return;
        }
        CoroutineHelper.PushCoroutine(AsyncLoadSkybox(callback));
    } 

    private IEnumerator AsyncLoadSkybox(Action<Material> callback)
    {
        // If a load is already running, this call ends at once and its callback is never invoked;
        // only the first caller gets called back.
        if(isloading)
        {
            yield break;
        }
        isloading = true;
        if (!_skybox)
        {
            yield return TryFromInfo();
        }

        if (!_skybox)
        {
            yield return TryFromFtp();
        } 

        if (!_skybox)
        {
            yield return TryFromBundle();
        } 

        if (!_skybox)
        {
            yield return TryFromNetwork();
         } 
        if (!_skybox)
        {
            UnityEngine.Debug.LogError("Unable load skybox from skybox data.");
        }
        // The callback runs even when every attempt has failed, and then it receives no material.
        callback(_skybox);
        isloading = false;
    }
    private IEnumerator TryFromNetwork()
    {
        yield return null;
    }

    private IEnumerator TryFromBundle()
    {
        LoadingProgress = 0;
        byte[] data = null;
        string loadFileName = this.ReferenceFile;

        // A pskinf reference loads the vskf file with the same base name instead; only the file
        // name is kept, so the path resolves against the current directory.
        if(ReferenceFile.EndsWith("pskinf"))
        { 
            //vskf file
            string fName = new FileInfo(ReferenceFile).Name;
            loadFileName = VisionHelper.RemoveExtension(fName) + ".vskf";
        }
        bool fileReady = false; 
        if(!File.Exists(loadFileName))
        {
            // A missing file is downloaded; the callback sets the local path and the flag that the
            // loop below polls at each end of frame.
            RemoteResourceManager.DownloadToLocalAsync(
                SQLDAO.GetRelativePathOfFile(new FileInfo(loadFileName).Name),
                (fullName) =>
                {
                    loadFileName = fullName;
                    fileReady = true;
                }
                );
        }
        else
        {
            fileReady = true;
        }

        while(!fileReady)
        {
            yield return new WaitForEndOfFrame();
        }

        // Reads and parses the file on a worker thread so frames keep running; an empty path
        // yields null, and an empty file is deleted and yields null.
        Task<byte[]> getData = Task.Run(() =>
        {
            if(string.IsNullOrEmpty(loadFileName))
            {
                return null;
            }

            string json = File.ReadAllText(loadFileName);
            if(string.IsNullOrEmpty(json))
            {
                File.Delete(loadFileName);
                return null;
            }
            return Convert.FromBase64String(JsonMapper.ToObject<SkyboxInfo>(json).AssetsBundleData);
        });
        while(!getData.IsCompleted)
        {
            yield return new WaitForEndOfFrame();
        }
        data = getData.Result;
        // Without data, progress resets to 0 and the material stays unset, so AsyncLoadSkybox
        // moves on to its next step.
        if(data == null )
        {
            LoadingProgress = 0;
            UnityEngine.Debug.LogError("无法加载："+SkyInfo?.Name);
            yield break;
        }

        // Progress steps from 0.55 to 1 across bundle creation, asset loading and one frame wait,
        // and it reaches 1 only after the material is set.
        LoadingProgress = 0.55f;
        var bundleLoader = AssetBundle.LoadFromMemoryAsync(data);
        LoadingProgress = 0.65f;
        yield return bundleLoader;
        LoadingProgress = 0.75f;
        AssetBundle bundle = bundleLoader.assetBundle;
        LoadingProgress = 0.85f;
        Material[] mats = bundle.LoadAllAssets<Material>();
        LoadingProgress = 0.95f;
        _skybox = mats[0];
        yield return new WaitForEndOfFrame();
        LoadingProgress = 1;
        bundle.Unload(false);
    }

    private IEnumerator TryFromFtp()
    {
        yield return null;
    }

    private IEnumerator TryFromInfo()
    {
        // Loads only when the info still carries base64 bundle data, such as data kept by
        // CreateFrom(SkyboxInfo) or set by the config methods; the first material found is used.
        string b64data = SkyInfo.AssetsBundleData;
        if (!string.IsNullOrEmpty(b64data))
        {
            byte[] data = Convert.FromBase64String(b64data);
            if (data != null)
            {
                AssetBundleCreateRequest req = AssetBundle.LoadFromMemoryAsync(data);
                yield return req;
                AssetBundle bundle = req.assetBundle;
                Material[] mats = bundle?.LoadAllAssets<Material>();
                if (mats != null && mats.Length > 0)
                {
                    _skybox = mats[0];
                }
                if (bundle != null)
                {
                    bundle.Unload(false);
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("fsv file not contains data.01");
            }
        }
    }
     
    public override string ToString()
    {
        return Convert.ToBase64String(System.IO.File.ReadAllBytes(this.ReferenceFile));

    }

    [Obsolete("不在从此处创建skyboxdata")]
    internal SkyboxInfo GetSkyInfo()
    {
        SkyboxInfo skyInfo = SkyInfo;
        // When the info lacks bundle data, it is filled from the vskf or reference file, and a
        // missing file returns null instead of the info. Unlike TryFromBundle, this vskf path
        // keeps the full directory.
        if (string.IsNullOrEmpty(skyInfo.AssetsBundleData))
        {
            byte[] data = null;
            string loadFileName = ReferenceFile;
            if (ReferenceFile.EndsWith("pskinf"))
            {
                //vskf file
                loadFileName = VisionHelper.RemoveExtension(new FileInfo(ReferenceFile).FullName) + ".vskf";
            }
            if(!File.Exists(loadFileName))
            {
                return null;
            }

            string json = File.ReadAllText(loadFileName);
            SkyboxInfo info = JsonMapper.ToObject<SkyboxInfo>(json);
             
            data = Convert.FromBase64String(info.AssetsBundleData);
            skyInfo.AssetsBundleData = Convert.ToBase64String(data); 
        }
        return skyInfo;
    }

    internal static SkyboxData CreateFrom(SkyboxInfo skyBox)
    { 
        // Wraps an existing info under a fixed reference string; any bundle data in that info is
        // what TryFromInfo loads first.
        return new SkyboxData
        {
            isloading = false,
            LoadingProgress = 0,
            ReferenceFile = "_from_fsv_compress_entry",
            SkyInfo = skyBox,
            Thumbnail = null,
            _skybox = null
        }; 
    }

    internal SkyboxInfo BuildInfoShell()
    {
        // The shell carries only the reference path as its file name; every other field stays
        // null.
        return new SkyboxInfo() { fileName = this.ReferenceFile }; 
    }
}
