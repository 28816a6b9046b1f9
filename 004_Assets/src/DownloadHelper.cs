/*
 * Fetches JSON, raw bytes and images over HTTP through static entry points that all need one live
 * DownloadHelper component. Awake starts one coroutine draining JsonDownloadList and six draining
 * BundleDownloadList, each checking its queue once per frame. JSON requests therefore run one at a
 * time, and up to six byte downloads run together. Results reach callers through callbacks: images
 * are cached in ThumbCollection by url, and bytes fetched through DownloadOrReload are saved under
 * Temp/_download and reused by url. Blocking WebClient helpers resolve bundle and manifest urls
 * from a remote service, and file downloads are handed to DownloadFileDetails.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public delegate void action_s(string s);

public class DownloadRequest_str
{
    public string url;
    public Action<string> OnFinished;
}

public class DownloadRequest
{
    public string url;
    public Action<byte[]> OnFinished;
}

public class jsonFiles
{
    public DateTime UpdateTime { get; set; }
    public List<string> Jsons { get; set; }
}


[DisallowMultipleComponent]
public class DownloadHelper : MonoBehaviour
{
    /// <summary>
    /// Shared by the six BundleDownloader coroutines. They run on the main thread, and no yield
    /// separates the Count check from Dequeue, so each request is taken by exactly one coroutine.
    /// </summary>
    public Queue<DownloadRequest> BundleDownloadList = new Queue<DownloadRequest>();
    public Queue<DownloadRequest_str> JsonDownloadList = new Queue<DownloadRequest_str>();

    private enum AssetType
    {
        bundle,
        manifest,
        /// <summary>
        /// Obsolete with error set to true, so any use of dependence fails to compile;
        /// GetDependenceUrl asks for bundle instead.
        /// </summary>
        [Obsolete("使用bundle替代", true)]
        dependence
    }

    private static readonly DirectoryInfo tmp_download = new DirectoryInfo("Temp/_download");
    /// <summary>
    /// Maps a url to the temp file its bytes were saved to; only AsyncDownloadOrReload fills it.
    /// </summary>
    private Dictionary<string, string> downloadRecord;

    private static DownloadHelper singleton;

    internal static DownloadThumbnailCollection ThumbCollection;

    private void Awake()
    {
        // singleton is assigned last, after the queues' coroutines are started.
        init();
        ThumbCollection = new DownloadThumbnailCollection();
        StartCoroutine(JsonDownloader());
        // Six coroutines poll the same byte queue, which bounds concurrent byte downloads at six.
        for (int i = 0; i < 6; i++)
        {
            StartCoroutine(BundleDownloader(i));
        }
        singleton = this;
    }

    private void init()
    {
        if (!tmp_download.Exists)
        {
            tmp_download.Create();
        }
        downloadRecord = new Dictionary<string, string>();
    }

    internal static void GetCategoryAsync(string categoryUrl, Action<Category> onfinished, Action<string> OnError)
    {
        // With no url, the caller gets a null Category first and then the error text.
        if (string.IsNullOrEmpty(categoryUrl))
        {
            onfinished?.Invoke(null);
            OnError?.Invoke("请求的服务器地址为空，无法获取分级列表");
            return;
        }
        DownloadJsonAsync(categoryUrl, (string categoryString) =>
        {
            // Runs once the queued JSON download finishes. A null or empty list yields the error
            // and an empty Category rather than null.
            var categoryItems = LitJson.JsonMapper.ToObject<List<CategoryItem>>(categoryString);
            if (categoryItems == null || categoryItems.Count == 0)
            {
                OnError("网络连接失败，无法拉取列表");
                onfinished?.Invoke(new Category());
                return;
            }
            var category = new Category()
            {
                items = categoryItems.ToArray()
            };
            onfinished?.Invoke(category);
        });
    }

    /// <summary>
    /// Blocks the calling thread for the whole request; any network or parsing error is logged and
    /// returns null.
    /// </summary>
    internal static Category GetCategory(string url)
    {
        using (var webClient = new WebClient())
        {
            try
            {
                var json_s = webClient.DownloadString(url);
                System.Threading.Thread.Sleep(10);
                List<CategoryItem> categoryItems = LitJson.JsonMapper.ToObject<List<CategoryItem>>(json_s);
                Category category = new Category()
                {
                    items = categoryItems.ToArray()
                };
                return category;
            }
            catch (WebException e)
            {
                Debug.LogError("网络错误：" + e.Status);
                return null;
            }
            catch (Exception e)
            {
                Debug.LogError("未知错误：" + e);
                return null;
            }
        }
    }

    public static void CheckSUM()
    {
        // Creates the helper on a persistent GameObject if none exists. AddComponent runs Awake at
        // once, which starts the download coroutines and sets singleton.
        if (!singleton)
        {
            var existed = new GameObject("[download helper]");
            DontDestroyOnLoad(existed);
            singleton = existed.AddComponent<DownloadHelper>();
        }
    }

    private bool AsyncDownloadOrReload(string uri, Action<byte[]> onfinished)
    {
        if (string.IsNullOrEmpty(uri))
        {
            Debug.LogError("Download address could not be null.");
            onfinished?.Invoke(null);
            return false;
        }

        // A url already saved is answered synchronously from its temp file, so onfinished runs
        // before this method returns.
        if (downloadRecord.ContainsKey(uri))
        {
            onfinished(File.ReadAllBytes(downloadRecord[uri]));
            return true;
        }

        DownloadDataAsync(uri, (byte[] dat) =>
        {
            if (dat == null)
            {
                Debug.LogErrorFormat("Unable download from(uri:{0}) , ", uri);
                onfinished(null);
                return;
            }
            // Each new download is saved under a 14-character random name and recorded, so the
            // next request for the same uri reads the file instead of the network.
            var ramName = UidGenerator.GetRamString(14);
            var savePath = new FileInfo(tmp_download.FullName + "/" + ramName);
            if (!savePath.Directory.Exists)
            {
                savePath.Directory.Create();
            }
            File.WriteAllBytes(savePath.FullName, dat);
            downloadRecord[uri] = savePath.FullName;
            onfinished(dat);
        });
        // true means the request was queued, not that it succeeded; a failure arrives later as a
        // null array.
        return true;
    }

    private void OnDestroy()
    {
        // Deletes the temp folder recursively, including the files recorded in downloadRecord and
        // the files written by DownloadFileDetails.
        tmp_download?.Delete(true);
    }

    private System.Collections.IEnumerator JsonDownloader()
    {
        while (true)
        {
            if (JsonDownloadList.Count > 0)
            {
                var que = JsonDownloadList.Dequeue();
                using (var webrequest = new UnityWebRequest(que.url))
                {
                    webrequest.downloadHandler = new DownloadHandlerBuffer();
                    // Yields until the request completes; the using block disposes of the request
                    // after the callback has run.
                    yield return webrequest.SendWebRequest();
                    bool failed = webrequest.isHttpError || webrequest.isNetworkError;
                    if (failed)
                        Debug.LogErrorFormat("网络错误，无法从{0}下载", que.url);
                    try
                    {
                        // A failed request still calls back, with an empty string. Exceptions
                        // thrown by the callback are logged so the coroutine keeps running.
                        que.OnFinished(failed ? string.Empty : webrequest.downloadHandler.text);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            // Waiting a frame between checks keeps the endless loop from blocking the main thread.
            yield return new WaitForEndOfFrame();
        }
    }

    private System.Collections.IEnumerator BundleDownloader(int corindex)
    {
        while (true)
        {
            if (BundleDownloadList.Count > 0)
            {
                var que = BundleDownloadList.Dequeue();
                while (true)
                {
                    using (var webrequest = new UnityWebRequest(que.url))
                    {
                        // GetAO attaches a buffer handler before sending, so downloadHandler.data
                        // is readable here.
                        yield return GetAO(webrequest);
                        if (webrequest.isHttpError || webrequest.isNetworkError)
                        {
                            // On failure the callback receives null, and the coroutine returns to
                            // polling.
                            OnErrorDownloadBundle(que);
                            break;
                        }
                        que.OnFinished(webrequest.downloadHandler.data);
                    }
                    break;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public static bool DownloadOrReload(string uri, Action<byte[]> onfinished)
    {
        if (!singleton)
        {
            Debug.LogWarning("Unable to download file cause instance not ready." + uri);
            return false;
        }
        return singleton.AsyncDownloadOrReload(uri, onfinished);
    }

    public static bool DownloadJsonAsync(string uri, Action<string> onfinished)
    {
        if (!singleton)
        {
            Debug.LogWarning("Unable to download file cause instance not ready." + uri);
            return false;
        }
        singleton.JsonDownloadList.Enqueue(new DownloadRequest_str
        {
            url = uri,
            OnFinished = onfinished
        });
        return true;
    }

    public static bool DownloadImgAsyncOnNet(string uri, Action<Texture2D> onfinished)
    {
        if (!singleton)
        {
            Debug.LogWarning("Unable to download file cause instance not ready." + uri);
            return false;
        }
        // A cached texture is returned at once; otherwise the image goes through the byte queue
        // and is decoded on arrival.
        if (ThumbCollection.Contains(uri))
        {
            onfinished?.Invoke(ThumbCollection.Get(uri));
            return true;
        }

        singleton.BundleDownloadList.Enqueue(new DownloadRequest()
        {
            url = uri,
            OnFinished = (byte[] tdat) =>
            {
                if (tdat == null)
                {
                    onfinished?.Invoke(null);
                    return;
                }
                // The 1x1 size is only a starting size, since LoadImage resizes the texture to the
                // image. The texture is cached before the callback, so later calls for the uri
                // skip the download.
                var tex2d = new Texture2D(1, 1);
                tex2d.LoadImage(tdat);
                ThumbCollection.Add(uri, tex2d);
                onfinished?.Invoke(ThumbCollection.Get(uri));
            }
        });
        return true;
    }

    private AssetLibTexture Textures = new AssetLibTexture();


    /// <summary>
    /// Handler whose callbacks do nothing, so network errors and progress reported to it by the
    /// texture loader are ignored.
    /// </summary>
    private static AyncLogHandler emptyHandler = new AyncLogHandler
    {
        networkErr = (string e) =>
        { return; },
        setprogress = (float i) =>
        { return; }
    };



    public static bool DownloadThumbnailAsync(string uri, Action<Texture2D> onfinished)
    {
        if (!singleton)
        {
            Debug.LogWarning("Unable to download file cause instance not ready." + uri);
            return false;
        }
        if (ThumbCollection.Contains(uri))
        {
            if (onfinished is object)
                onfinished(ThumbCollection.Get(uri));
            return true;
        }

        // Unlike DownloadImgAsyncOnNet, this goes through AssetLibTexture, and the returned result
        // is polled in a coroutine pushed to CoroutineHelper.
        var res = singleton.Textures.GetTAsync(uri, GetLogHandler());
        CalraRio.Unity.CoroutineHelper.PushCoroutine(WaitTaskFinishedCallback(res.Invoke(), onfinished));

        return true;
    }

    private static System.Collections.IEnumerator WaitTaskFinishedCallback(AssetLib<Texture>.TRes resT, Action<Texture2D> onfinished)
    {
        // Polls once per frame for up to 30 seconds of Time.time. Started at 12 s, it gives up
        // once Time.time passes 42 s, and onfinished is then never called.
        var endTime = Time.time + 30;
        while (!resT.Complete)
        {
            yield return new WaitForEndOfFrame();
            if(Time.time > endTime)
            {
                Debug.LogError("获取图像超时");
                yield break;
            }
        }
        // A value that is not a Texture2D reaches the callback as null.
        onfinished?.Invoke(resT.value as Texture2D);
    }

    private static AyncLogHandler GetLogHandler()
    {
        return emptyHandler;
    }

    
    public static bool DownloadDataAsync(string uri, Action<byte[]> onfinished)
    {
        if (!singleton)
        {
            Debug.LogWarning("Unable to download file cause instance not ready." + uri);
            return false;
        }
        // Requests are handled first in, first out by whichever of the six coroutines dequeues
        // next.
        singleton.BundleDownloadList.Enqueue(new DownloadRequest()
        {
            url = uri,
            OnFinished = onfinished
        });
        return true;
    }

    private static UnityWebRequestAsyncOperation GetAO(UnityWebRequest webrequest)
    {
        webrequest.downloadHandler = new DownloadHandlerBuffer();
        return webrequest.SendWebRequest();
    }

    private static void OnErrorDownloadBundle(DownloadRequest que)
    {
        Debug.LogErrorFormat("网络错误，无法从{0}下载", que.url);
        que.OnFinished(null);
    }



    internal static byte[] DownloadData(string arg)
    {
        string path = "Download/" + arg;
        string atPath;
        // RemoteResourceManager is asked to fetch the file only when it is missing under Download/
        // and LocalResourceManager reports it available. The result is null if the file is still
        // absent afterwards.
        if (!File.Exists(path) && LocalResourceManager.FileAvailable(arg, out atPath))
        {
            RemoteResourceManager.DownloadToLocal(arg);
        }
        if (File.Exists(path))
        {
            return File.ReadAllBytes(path);
        }
        return null;
    }

    internal static string GetManifestUrl(string manifestName)
    {
        return getUrlFromRemote(AssetType.manifest, manifestName);
    }

    internal static string GetBundleUrl(string bundlename)
    {
        return getUrlFromRemote(AssetType.bundle, bundlename);
    }

    internal static string GetDependenceUrl(string bundlename)
    {
        return getUrlFromRemote(AssetType.bundle, bundlename);
    }

    private static string getUrlFromRemote(AssetType type, string name)
    {
        // The doubled braces in the interpolated string leave a literal {0} for string.Format to
        // fill with the request list.
        string request = $"http://resources.example/client/resource/fsvs-model/dependency?list={{0}}";
        var dev = new requestDependency[] {
            new requestDependency(){
                type = type.ToString(),
                name = name
            }
        };

        // The list holds one {type, name} entry, serialized by VisionHelper.ToJson into the query
        // string.
        var json = string.Format(request, VisionHelper.ToJson(dev));
        // Up to three attempts, each a blocking request; after three failures an empty string is
        // returned.
        for (int index = 3; index > 0; index--)
        {
            if (tryGetUrlFromRemote(json, out string uri))
            {
                return uri;
            }
            if (type == AssetType.bundle)
            {
                dev[0].type = AssetType.bundle.ToString();
                json = string.Format(request, VisionHelper.ToJson(dev));
            }
        }
        Debug.LogError("一些问题导致了错误，无法获取URL");
        return string.Empty;
    }

    private static bool tryGetUrlFromRemote(string url, out string uri)
    {
        uri = string.Empty;
        using (var web = new WebClient())
        {
            try
            {
                // Blocks the calling thread; any exception is logged as a warning and reported as
                // false.
                var jsonStr = web.DownloadString(url);
                System.Threading.Thread.Sleep(10);
                var response = LitJson.JsonMapper.ToObject<FileRequestResponse>(jsonStr);
                if (response.list.Length == 0)
                {
                    Debug.LogWarningFormat("Error get string: {0}", url);
                    uri = string.Empty;
                    return false;
                }
                if (response.list == null || response.list.Length == 0)
                {
                    Debug.LogWarning("服务器未找到请求文件：" + url);
                    return false;
                }
                // Only the first entry of the response list is used.
                uri = response.list[0].url;
                return true;
            }
            catch (WebException fe)
            {
                Debug.LogWarningFormat("网络错误：{0}，{1}", fe.Status, url);
                return false;
            }
            catch (System.Exception e)
            {
                Debug.LogWarningFormat("未知错误：{0}，{1}", url, e);
                return false;
            }
        }
    }

    internal static IDownloadTaskDetail DownloadAsync(string url)
    {
        return CreateDownloadToFileAsyncRequest(url);
    }

    private static string getRandomSaveNameInTemp()
    {
        string ramName = UidGenerator.GetRamString(14);
        return tmp_download.FullName + "/" + ramName;
    }

    internal static DownloadFileDetails CreateDownloadToFileAsyncRequest(string url)
    {
        // A fresh random temp name is made on each call. DownloadFile keeps the first details per
        // url, though, so a repeated url returns the earlier object and this new name goes unused.
        var savePath = new FileInfo(getRandomSaveNameInTemp());
        return DownloadFileDetails.DownloadFile(url, savePath.FullName);
    }
}

/// <summary>
/// Shape that LitJson maps the url-lookup response into: a status and a list of items.
/// </summary>
struct FileRequestResponse
{
    public int status { get; set; }
    public FileRequestItem[] list { get; set; }
}

struct FileRequestItem
{
    public string url { get; set; }
    public string name { get; set; }
    public string type { get; set; }
}


/// <summary>
/// One entry of the lookup request; type holds an AssetType name.
/// </summary>
struct requestDependency
{
    public string type { get; set; }
    public string name { get; set; }
}

/// <summary>
/// Caches textures by url for the image helpers; the finalizer clears the map and calls
/// ApplicationLauncher.CLC.
/// </summary>
public class DownloadThumbnailCollection
{
    private Dictionary<string, Texture2D> map = new Dictionary<string, Texture2D>();
    public int Count => map.Count;
    ~DownloadThumbnailCollection()
    {
        Clear();
    }
    /// <summary>
    /// Adding a url that is already present replaces its texture.
    /// </summary>
    public void Add(string item, Texture2D texture)
    {
        if (!map.ContainsKey(item))
        {
            map.Add(item, null);
        }
        map[item] = texture;
    }
    public void Clear()
    {
        map.Clear();
        ApplicationLauncher.CLC();
    }
    public bool Contains(string item)
    {
        return map.ContainsKey(item);
    }
    public bool Remove(string item)
    {
        return Contains(item) && map.Remove(item);
    }

    public Texture2D Get(string uri)
    {
        // Throws KeyNotFoundException for an unknown uri, so callers check Contains first.
        return map[uri];
    }
}
