/*
 * Keeps a local cache of remote asset bundles, their manifests and data records. Init must run
 * first: it indexes the manifest and bundle files already on disk into downloadedFileMap, which
 * every bundle lookup reads and every download adds to. HandleRemoteJsonUpdate fetches an index
 * JSON and skips all work when its update time matches the one saved in the local config;
 * otherwise it feeds every record of every listed JSON file into SQLDAO. Resolve walks a bundle's
 * manifest dependencies depth-first, downloads whatever the map lacks, and loads dependencies
 * before handing the requested AssetBundle to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using CalraRio.Network;
using CalraRio.Security;
using CalraRio.Unity;
using Ionic.Zip;
using LitJson;
using UnityEngine;
using Vision.RRRP;

public class RemoteResourceManager
{
	#region DownloadMainJson and sync to local database
	const string host = "http://files.example/vision3d/";
	public const string updateJson = "update.json";
    /// <summary>
    /// Config key under which the index's UpdateTime is stored once a sync finishes with no record
    /// errors.
    /// </summary>
    private static readonly string main_json_file_sync_time = "_last_remote_update_time";
	public static void Init()
	{
		ReadLocalDownlaodFiles();
	}
	public static void HandleRemoteJsonUpdate(Action onfinished=null )
	{
        // A false return only logs an error; onfinished is invoked only from inside the download
        // callback.
        if (!DownloadHelper.DownloadJsonAsync(host + updateJson, mfjson =>
        {
            Debug.Log("downloaded main json:" + mfjson);
            jsonFiles files = JsonMapper.ToObject<jsonFiles>(mfjson);
            // The sync is skipped only when a stored time exists, parses, and equals the index's
            // UpdateTime; a missing or unparsable value forces a full update.
            if (SQLDAO.TryReadconfig(main_json_file_sync_time, out var resultUpdateTime) && 
                DateTime.TryParse(resultUpdateTime, out var resultUpdateTimeConvert) 
                && resultUpdateTimeConvert.Equals(files.UpdateTime))
            {
                Debug.Log("文件已经是最新的 了，不需要另外更新");
                onfinished?.Invoke();
                return;
            }
            // pending counts outstanding per-file downloads, and failed is shared by all their
            // callbacks. With two files listed, the second callback to finish brings pending to 0
            // and saves the time only if no record in either file threw. An empty list saves the
            // time at once.
            int pending = files.Jsons.Count;
            bool failed = false;
            if (pending == 0) SQLDAO.WriteConfig(main_json_file_sync_time, files.UpdateTime.ToString(), false);

            Debug.Log("update local databese");
            foreach (string jsonf in files.Jsons)
            {
                DownloadHelper.DownloadJsonAsync(host + jsonf, json => {
                    Debug.Log("downloaded jhost json:" + jsonf + "##" + json);

                    Vision.RRRP.RemoteResourceData items = JsonMapper.ToObject<Vision.RRRP.RemoteResourceData>(json);
                    float i = 0;
                    foreach (RRDItem item in items.Items)
                    {
                        i++;
                        try
                        {
                            Debug.Log("handle:" + item.Name);
                            // An exception from one record is logged and marks the whole sync
                            // failed, but the remaining records are still processed; the time is
                            // then not saved, so the next run repeats the update.
                            SQLDAO.UpdateHandle(item);
                        }
                        catch (System.Exception e)
                        {
                            failed = true;
                            Debug.LogError(e.ToString());
                        }
                    }
                    if (--pending == 0 && !failed)
                        SQLDAO.WriteConfig(main_json_file_sync_time, files.UpdateTime.ToString(), false);
                });
            }
            // Runs as soon as the per-file downloads have been started, before their records reach
            // the database.
            onfinished?.Invoke();
        }))
        {
            Debug.LogError("unable download remote json");
        }
	}
	#endregion

	#region old download jobs
	/// <summary>
	/// The callback receives the saved file's full path, or an empty string when the name is empty,
	/// no data arrived, or starting the download threw.
	/// </summary>
	internal static void DownloadToLocalAsync(string relativeFileName,Action<string> onfinished=null)
	{
        if (string.IsNullOrEmpty(relativeFileName))
        {
            onfinished?.Invoke(string.Empty);
            return;
        }
        try
		{
            DownloadHelper.DownloadDataAsync(string.Format("{0}{1}", host, relativeFileName), downloadData =>
            {
                if (downloadData == null)
                {
                    Debug.LogError("无法从服务器加载：" + relativeFileName);
                    onfinished?.Invoke(string.Empty);
                    return;
                }
                // Saved relative to the working directory under Download/, keeping any subfolders
                // in the relative name.
                FileInfo saveNameInfo = new FileInfo("Download/" + relativeFileName);
                if (!saveNameInfo.Directory.Exists) saveNameInfo.Directory.Create();
                File.WriteAllBytes(saveNameInfo.FullName, downloadData);
                onfinished?.Invoke(saveNameInfo.FullName);
            });
        }
		catch (Exception e)
		{
			Debug.LogErrorFormat("Error download file :{0}\n{1}", relativeFileName, e.ToString());
            onfinished?.Invoke(string.Empty);
        }
    }
    /// <summary>
    /// Blocking variant: returns an already-downloaded file without contacting the server,
    /// otherwise waits for the request and returns the saved full path, or an empty string on any
    /// failure.
    /// </summary>
    internal static string DownloadToLocal(string referenceFile) //下载资源-unity
    {
        try
        {
            FileInfo saveNameInfo = new FileInfo("Download/" + referenceFile);
            if (saveNameInfo.Exists) {
                return saveNameInfo.FullName;
            }
            if (!saveNameInfo.Directory.Exists) saveNameInfo.Directory.Create();
            using (WebClient client = new WebClient())
            {
                string addr = string.Format("{0}{1}", host,referenceFile);
                CoroutineHelper.PushJob(()=>Debug.LogFormat("Start download file:{0}",addr));
                var www = new UnityEngine.Networking.UnityWebRequest();
                www.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
                www.url = addr;
                var ass = www.SendWebRequest();
                // Polls every 200 ms for up to 3000 ms, at most 15 checks, blocking the calling
                // thread; a request still unfinished then throws the timeout exception caught
                // below.
                int waittimeout = 3000;
                while (!ass.isDone && waittimeout > 0)
                {
                	Thread.Sleep(200);
                	waittimeout -= 200;
                }
                if (!ass.isDone) throw new Exception("下载超时");
                if (!string.IsNullOrEmpty(www.error)) throw new Exception(www.error);
                byte[] downloadData = www.downloadHandler.data;
                File.WriteAllBytes(saveNameInfo.FullName, downloadData);
                CoroutineHelper.PushJob(() => Debug.LogFormat("Finished download file:{0} to {1} ", addr,saveNameInfo.FullName));
                return saveNameInfo.FullName;
            }  
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Error download file :{0}\n{1}", referenceFile, e.ToString());
            return string.Empty;
        }  
    }
	#endregion

    #region Sort Downloaded File Info Operation

	/// <summary>
	/// Two inner maps: "manifest" keyed by bundle name without its extension, and "bundle" keyed by
	/// file name. Null until Init runs, so every lookup below needs Init first.
	/// </summary>
	static Dictionary<string, Dictionary<string, FileInfo>> downloadedFileMap;
	private static void ReadLocalDownlaodFiles()
	{
		// Rebuilt from scratch from the two folders on each call.
		downloadedFileMap = new Dictionary<string, Dictionary<string, FileInfo>>();
		string manifestPath = "Data/_manifest/";
		string bundlePath = "Data/_bundle/";
		if(!Directory.Exists(manifestPath))
		{
		    Directory.CreateDirectory(manifestPath);
		}
		if(!Directory.Exists(bundlePath))
		{
		    Directory.CreateDirectory(bundlePath);
		}
		var manifests = new DirectoryInfo(manifestPath).GetFiles("*.manifest");
		// Every file in the bundle folder is indexed, whatever its extension.
		var bundles = new DirectoryInfo(bundlePath).GetFiles();

		downloadedFileMap.Add("manifest", new Dictionary<string, FileInfo>());
		downloadedFileMap.Add("bundle", new Dictionary<string, FileInfo>());
		for(int i=0;i<manifests.Length;i++)
		{
			string bundleName = manifests[i].Name;
			// Drops the 9-character ".manifest" suffix: "chair.manifest" gives key "chair".
			string key = bundleName.Remove(bundleName.Length - 9);
			if(!downloadedFileMap["manifest"].ContainsKey(key))
			{
				downloadedFileMap["manifest"].Add(key, manifests[i]);
			}
			else
			{
				Debug.Log("already exist manifest." + bundleName);
			}
		}
		for(int i=0;i<bundles.Length;i++)
		{
			string bundleName = bundles[i].Name;
			if(!downloadedFileMap["bundle"].ContainsKey(bundleName))
			{
				downloadedFileMap["bundle"].Add(bundleName, bundles[i]);
			}
			else
			{
				Debug.Log("already exist bundle." + bundleName);
			}
		}
		Debug.Log("—manifest -bundle sort finished.");
	}
    #endregion

    #region Cache and load assetbunlde when outer call this
    internal static void Resolve(
		VisionObjectInfoFile vof,
		System.Action<AssetBundle> onfinished,
		System.Action error)
	{
		// Runs the resolution as a coroutine; onfinished gets the loaded bundle, and error is
		// called when a manifest or a download address is missing.
		CoroutineHelper.PushCoroutine(asyncResolve(vof, onfinished,error));
	}
    private static IEnumerator asyncResolve(VisionObjectInfoFile vof, System.Action<AssetBundle> onfinished,Action OnError)
    {
        string bundleName = vof.bundleName;
        // foundManifest may download the manifest synchronously, blocking this frame.
        Manifest mf = foundManifest(bundleName);
       
        if (mf == null)
        {
            Debug.LogError("Unable get manifest for " + bundleName);
            OnError?.Invoke();
            yield break;
        }
        Debug.Log(bundleName + " has dependency " + mf.Dependencies.Length) ;
        // Dependencies are resolved one after another. A failure inside one calls OnError but does
        // not stop this loop.
        for (int i = 0; i < mf.Dependencies.Length; i++)
        {
            string dependenceBundleName = mf.Dependencies[i];
            Debug.Log("Enum depence and resolve it." + dependenceBundleName);
            yield return asyncResolveDependsBundle(dependenceBundleName,OnError);
        }

        string longName = "Data/_bundle/" + bundleName;

        FileInfo bundleInfo = new FileInfo(longName);
        if (!downloadedFileMap["bundle"].ContainsKey(bundleName))
        {
            // GetBundleUrl receives only the file-name part of bundleName. The callback writes the
            // file and then registers it, and that registration is what the wait loop below polls
            // for.
            DownloadHelper.DownloadOrReload(DownloadHelper.GetBundleUrl(bundleInfo.Name), downloadData => { //下载主bundle文件
                File.WriteAllBytes(longName, downloadData);
                if (!downloadedFileMap["bundle"].ContainsKey(bundleName)) downloadedFileMap["bundle"].Add(bundleName, null);
                downloadedFileMap["bundle"][bundleName] = bundleInfo;
            });
            // Checks once per frame; the loop only ends after the download callback has added the
            // key.
            do
            {
                yield return new WaitForEndOfFrame();
            } while (!downloadedFileMap["bundle"].ContainsKey(bundleName));
        }
        string fileName = downloadedFileMap["bundle"][bundleName].FullName;
        yield return VisionApp.LocalBundleManager.LoadFromFileAsync(fileName, onfinished);
        yield return null;
    }
    /// <summary>
    /// Recursive, so a bundle's own dependencies load before it: for A depending on B, which
    /// depends on C, the load order is C, B, then A.
    /// </summary>
    private static IEnumerator asyncResolveDependsBundle(string bundleName, Action OnError)
    {
        Debug.Log("going to request dependency " + bundleName);
        Manifest mf = foundManifest(bundleName);
        if (mf == null)
        {
            Debug.LogError("Unable get manifest for " + bundleName);
            OnError?.Invoke();
            yield break;
        }
        for (int i = 0; i < mf.Dependencies.Length; i++)
        {
            yield return asyncResolveDependsBundle(mf.Dependencies[i], OnError);
        }
        yield return asyncResolveBundle(bundleName, OnError);
    }

    private static IEnumerator asyncResolveBundle(string bundleName, Action OnError)
    {
        string longName = "Data/_bundle/" + bundleName;
        if (!downloadedFileMap["bundle"].ContainsKey(bundleName))
        {
            string getDependenceUrl = DownloadHelper.GetDependenceUrl(bundleName);
            if (string.IsNullOrEmpty(getDependenceUrl))
            {
                Debug.LogError("Get no addr form bundle " + bundleName);
                OnError?.Invoke();
                yield break;
            }
            // Updates LoadingBlock's text with the bundle being downloaded.
            LoadingBlock.SetText($"下载{bundleName}中");
            DownloadHelper.DownloadOrReload(getDependenceUrl, downloadData => {
                Debug.Log("Download to bundle " + longName);
                File.WriteAllBytes(longName, downloadData);
                // Registering the entry releases the wait loop below.
                downloadedFileMap["bundle"].Add(bundleName, new FileInfo(longName));
            });
            do
            {
                yield return new WaitForEndOfFrame();
            } while (!downloadedFileMap["bundle"].ContainsKey(bundleName));
        }
        string fileName = downloadedFileMap["bundle"][bundleName].FullName;
        // Dependency bundles are only loaded; this callback just logs their name.
        yield return VisionApp.LocalBundleManager.LoadFromFileAsync(fileName, var => Debug.Log("managed dependence " + var.name));
        yield return null;
    }
    /// <summary>
    /// Returns null for bundles not in the local map.
    /// </summary>
    internal static FileInfo GetBundleFileInfo(string bundleName)
    {
        if (!CheckIfContainsBudnel(bundleName))
        {
            return null;
        }
        return downloadedFileMap["bundle"][bundleName];
    }
    internal static Manifest GetManifestByBundleName(string bundleName)
	{
        return foundManifest(bundleName);
    }
    internal static bool CheckIfContainsBudnel(string bundleName)
    {
        return downloadedFileMap["bundle"].ContainsKey(bundleName);
    }
    /// <summary>
    /// A manifest missing from the map is downloaded synchronously to
    /// Data/_manifest/&lt;name&gt;.manifest and registered before reading. Returns null if no URL
    /// is available or if the file is absent afterwards.
    /// </summary>
    private static Manifest foundManifest(string bundleName)
	{
		string maniFestLongName = "Data/_manifest/" + bundleName + ".manifest";
		if( !downloadedFileMap["manifest"].ContainsKey(bundleName))
		{
			using (WebClient client = new WebClient())
			{
				var DownloadUrl = DownloadHelper.GetManifestUrl(bundleName);
				if (string.IsNullOrEmpty(DownloadUrl))
				{
					Debug.LogWarning("Unable to get manifest for " + bundleName);
					return null;
				}
				// WebClient.DownloadFile blocks until the file is written and throws on failure,
				// which this method does not catch.
				client.DownloadFile(DownloadUrl, maniFestLongName);
				downloadedFileMap["manifest"].Add(bundleName,new FileInfo(maniFestLongName) );
                Thread.Sleep(10);
			}
		}
        string manifestPath = new FileInfo(maniFestLongName).FullName;
        if (File.Exists(manifestPath))
            return Manifest.CreateFromString(File.ReadAllText(manifestPath));
        else
            return null;
	}	
    #endregion



}
