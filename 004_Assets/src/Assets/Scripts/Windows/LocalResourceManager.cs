/*
 * Keeps SQLite tables in step with the files under the Data and Download folders, and turns bundle
 * or file names into paths that can be loaded, downloading a file when no local copy exists.
 * UpdateLocalDatabase rebuilds the LocalBundleFiles index. It drops rows with no matching file,
 * then updates or inserts one row per file with a relative path, a size and a SHA-1 hash. The
 * bundle loaders use that index through TryRequestFileByName, which feeds AssetBundle loading
 * through VisionApp.LocalBundleManager. The coroutines UpdateResourceInfoDatabaseAsync and
 * VerifyUpdate are stepped by Unity across frames to refresh the _skybox and _assets tables and to
 * fetch remote-only files. Every method opens its own connection through SQLDAO.GetConnection and
 * closes it before returning.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Dynamic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.IO.Compression;
using System.Text;
public class LocalResourceManager 
{
    
    /// <summary>
    /// Name of the table holding the local file index. It is used in most SQL strings here, but
    /// CollectDatabaseInfo writes the same name literally, so renaming needs both places changed.
    /// </summary>
    public const string LocalDB = "LocalBundleFiles";
    /// <summary>
    /// Runs the full rebuild on a thread-pool thread through Task.Run. onfinished therefore runs on
    /// that worker thread rather than Unity's main thread, and it is skipped if CollectFiles or
    /// CollectDatabaseInfo throws, because those calls are not inside any try block.
    /// </summary>
    public static void UpdateLocalDatabaseAsync(Action onfinished=null)
    {
        Task.Run(() =>
        {            
            // Blocks the worker thread until both database phases have finished.
            UpdateLocalDatabase();
            onfinished?.Invoke();
        });
    }
    /// <summary>
    /// Rebuilds the file index in two phases, each in its own transaction. The first phase deletes
    /// rows whose name matches no file under Data or Download. The second updates rows that are
    /// still known and inserts rows for new files. The map is read once, before any deletes, but a
    /// deleted name has no file on disk, so the second phase never looks it up.
    /// </summary>
    public static void UpdateLocalDatabase()
    {       

        // Both folders are created if missing, so the lists below may be empty but are never null.
        CollectFiles(out DirectoryInfo _dir1, out DirectoryInfo _dir2, out List<FileInfo> allfile, out List<FileInfo> allfile2);

        Dictionary<string, fileInfo> map = CollectDatabaseInfo();

        using (SQLiteConnection conn = SQLDAO.GetConnection())
        {
            conn.Open();
            using (SQLiteTransaction trs = conn.BeginTransaction())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;                       
                        StringBuilder sb = new StringBuilder();                        
                        sb.AppendLine("Exist in database but not exist in local file, remove from database.");

                        float index = 0;
                        int removeNum = 0;
                        foreach (var fileName in map.Keys)
                        {
                            index++;
                            // Matching is by bare file name only. A row for "a.bundle" survives if
                            // any file named a.bundle exists in any subfolder of either root.
                            var re1 = allfile.Find(f => f.Name.Equals(fileName));
                            var re2 = allfile2.Find(f => f.Name.Equals(fileName));

                            if (re1 == null && re2 == null)
                            {
                                removeNum += 1;
                                // The table name is formatted into the string and the file name is
                                // bound as a parameter. Clearing the parameters each time keeps
                                // only one @name bound on the shared command.
                                cmd.CommandText = string.Format("delete from {0} where name = @name", LocalResourceManager.LocalDB);
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@name", fileName);
                                sb.AppendLine("\t" + fileName);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        sb.AppendLine("End remove files");
                        NotificationCenter.Log(sb.ToString());
                        NotificationCenter.LogFormat("Remove {0} items dont exist local", removeNum);

                    }
                    // Reached only if every delete succeeded. Any failure rolls back all deletes
                    // in this phase and logs the exception instead of throwing it.
                    trs.Commit();
                }
                catch (Exception e)
                {
                    NotificationCenter.LogError("error commit roll back");
                    trs.Rollback();
                    NotificationCenter.LogError(e);
                }
            }
            conn.Close();
        }


        using (SQLiteConnection conn = SQLDAO.GetConnection())
        {
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.Connection = conn;
                using (SQLiteTransaction trs = conn.BeginTransaction())
                {
                    // Builds one closure bound to this command, so both calls below run inside the
                    // same transaction. If either folder fails, neither folder's changes are kept.
                    var handle = HandleFiles(map,cmd);
                    try
                    {
                        // Parent.FullName plus one extra character gives the length of the prefix
                        // to strip, the extra character standing for the path separator. With Data
                        // at /game/Data, the prefix is "/gameR" (6 characters), and
                        // /game/Data/x/a.bundle is stored as "Data/x/a.bundle".
                        handle(allfile, _dir1.Parent.FullName + "R");
                        handle(allfile2, _dir2.Parent.FullName + "R"); 
                        trs.Commit();
                    }
                    catch (Exception e)
                    {
                        NotificationCenter.LogError("Error fallback commit");
                        NotificationCenter.LogError(e);
                        trs.Rollback();
                    }
                }
            }
            conn.Close();
        }

    }

    /// <summary>
    /// Returns true only when the manifest entry for this bundle exists and each listed dependency
    /// is already loaded or can be loaded now. It stops at the first dependency that fails.
    /// </summary>
    internal static bool CheckBundleDependence(string bundleFileName)
    {
        var curMF = VisionApp.BundlesManifest[bundleFileName];
        if (curMF == null)
        {
            NotificationCenter.LogError("不能获取Manifest文件从" + bundleFileName);
            return false;
        }
        foreach (var dependence in curMF.Dependencies)
        {
            // CheckSingleBundle returns an AssetBundle. Unity's object-to-bool conversion makes a
            // null or destroyed bundle count as a failure here.
            if (!CheckSingleBundle(dependence))
            {
                NotificationCenter.LogError("unable to load dependence : " + dependence);
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Coroutine form of CheckBundle. A bundle that is already loaded is passed to the callback in
    /// the same step. Otherwise the coroutine waits on the asynchronous load, which passes either
    /// the loaded bundle or null.
    /// </summary>
    internal static IEnumerator CheckBundleAsync(string dependence, Action<AssetBundle> onCheckOut)
    {        
        foreach (var item in AssetBundle.GetAllLoadedAssetBundles())
        {
            
            if (item.name.Equals(dependence))
            {
                onCheckOut?.Invoke(item);
                yield break;
            }
        }

        // Yielding the nested IEnumerator makes this coroutine wait until the load coroutine has
        // finished.
        yield return LoadAssetBundleByBundleNameAsync(dependence, onCheckOut);
    }
    /// <summary>
    /// If the name cannot be resolved to a path, the callback is invoked with null straight away,
    /// so callers must handle a null bundle.
    /// </summary>
    static IEnumerator LoadAssetBundleByBundleNameAsync(string bundleFileName, Action<AssetBundle> onCheckOut)
    {
        if (TryRequestFileByName(bundleFileName, out string realPath))
        {
            yield return VisionApp.LocalBundleManager.LoadFromFileAsync(realPath, onCheckOut);
        }
        else
        {
            onCheckOut.Invoke(null);
        }
    }

    internal static AssetBundle CheckBundle(string dependence)
    {
        return CheckSingleBundle(dependence);
    }
    /// <summary>
    /// A bundle that is already loaded is looked up by its Unity name, which must equal the file
    /// name for the match to succeed. A second load of the same bundle is avoided this way.
    /// </summary>
    static AssetBundle CheckSingleBundle(string dependence)
    {
        foreach (var item in AssetBundle.GetAllLoadedAssetBundles())
        {
            if (item.name.Equals(dependence))
            {
                return item;
            }

        }
        return LoadAssetBundleByBundleName(dependence);
    }
    /// <summary>
    /// Returns null only when TryRequestFileByName fails. A path that the download step could not
    /// fill is still passed to LoadFromFile.
    /// </summary>
    internal static AssetBundle LoadAssetBundleByBundleName(string bundleFileName)
    {
        if (TryRequestFileByName(bundleFileName, out string realPath))
        {
            var bundle = VisionApp.LocalBundleManager.LoadFromFile(realPath);
            return bundle;
        }
        return null;
    }

    /// <summary>
    /// The initial yield null delays work by one frame. The skybox table is then refreshed to
    /// completion before the assets table starts.
    /// </summary>
    internal static IEnumerator UpdateResourceInfoDatabaseAsync()
    {
        yield return null;
        yield return CheckSkyboxDB();

        yield return CheckAssetsinfoDB();        
    }

    /// <summary>
    /// Imports asset descriptions from every .prel file under Data and every .pprl file under
    /// Download into _assets. Files already imported are skipped. The full paths of imported files
    /// are kept as a JSON list in the config key _managed_local_preloads, and that list is written
    /// back at the end.
    /// </summary>
    private static IEnumerator CheckAssetsinfoDB()
    {
        yield return null;
        //find local perload files
        List<FileInfo> allprel = new List<FileInfo>();
        allprel.AddRange(new DirectoryInfo("Data").GetFiles("*.prel", SearchOption.AllDirectories));
        allprel.AddRange(new DirectoryInfo("Download").GetFiles("*.pprl", SearchOption.AllDirectories));

        List<string> managedFileName = new List<string>();
        // A missing or empty config value leaves the list empty, so every preload file found is
        // imported.
        if (SQLDAO.TryReadconfig("_managed_local_preloads", out string actvalue))
        {
            if (!string.IsNullOrEmpty(actvalue))
            {
                managedFileName.AddRange(
                    JsonMapper.ToObject<List<string>>(actvalue));
            }
        }


        using (SQLiteConnection conn = SQLDAO.GetConnection())
        {
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.Connection = conn;
                foreach (var prespath in allprel)
                {
                    // The check compares full paths. Moving the same file to another folder makes
                    // it count as new, and it is imported again.
                    if (managedFileName.Contains(prespath.FullName) == false)
                    {
                        // Reading or parsing this file happens outside the per-item try, so a
                        // malformed file ends the whole coroutine before the config is written
                        // back.
                        var assetInfolist = JsonMapper.ToObject<List<AssetInfo>>(File.ReadAllText(prespath.FullName));
                        using (SQLiteTransaction trs = conn.BeginTransaction())
                        {
                            foreach (var item in assetInfolist)
                            {
                                try
                                {
                                    var objname = item.ObjectName;
                                    var bundlename = item.BundleFileName;
                                    var prefilename = VisionHelper.RemoveExtension(prespath.Name);
                                    // The argument order is prefile, bundle, object. For example,
                                    // prefile P, bundle B and object O give "_obj_P_B_O", which
                                    // serves as the row key in _assets.
                                    var sortname = string.Format("_obj_{0}_{2}_{1}", prefilename, objname, bundlename);
                                    var querySql = "select * from _assets where sortname = @sortname";
                                    cmd.CommandText = querySql;
                                    cmd.Parameters.Clear();
                                    // @sortname stays bound through the select, the delete and the
                                    // insert below. The parameters are cleared only at the start
                                    // of this step and after the insert.
                                    cmd.Parameters.AddWithValue("@sortname", sortname);
                                    cmd.Prepare();
                                    bool exist = false;
                                    using (SQLiteDataReader qureader = cmd.ExecuteReader())
                                    {
                                        exist = qureader.Read();
                                    }
                                    // Deleting and then inserting replaces an existing row for the
                                    // same key with the newest data.
                                    if (exist)
                                    {
                                        var deleteRow = "delete from _assets where sortname = @sortname";
                                        cmd.CommandText = deleteRow;
                                        cmd.ExecuteNonQuery();
                                    }

                                    // The values are positional, so the order here must match the
                                    // column order of _assets: key, object name, thumbnail, bundle
                                    // name, prefile name.
                                    cmd.CommandText = "insert into _assets values (@sortname,@objname,@thumb,@bundlename,@prefilename)";
                                    cmd.Parameters.AddWithValue("@objname", objname);
                                    cmd.Parameters.AddWithValue("@bundlename", bundlename);
                                    cmd.Parameters.AddWithValue("@prefilename", prefilename);
                                    cmd.Prepare();

                                    // The thumbnail is stored as a binary blob decoded from
                                    // Base64. Bad Base64 throws here, and only this item is
                                    // skipped and logged.
                                    var bytes = Convert.FromBase64String(item.Thumbnail);
                                    cmd.Parameters.Add("@thumb", System.Data.DbType.Binary, bytes.Length);
                                    cmd.Parameters["@thumb"].Value = bytes;
                                    cmd.ExecuteNonQuery();
                                    cmd.Parameters.Clear();
                                }
                                catch (Exception e)
                                {
                                    NotificationCenter.LogError(e);
                                }

                                // Waits one frame per item while the transaction stays open. A
                                // large file is spread over many frames, and this connection holds
                                // the transaction the whole time.
                                yield return new WaitForEndOfFrame();
                            }
                            // The commit happens once per file. The file is then marked as
                            // imported even if some of its items failed.
                            trs.Commit();
                        }
                        NotificationCenter.Log("Success update " + prespath.Name);
                        managedFileName.Add(prespath.FullName);
                    }
                }
            }
            conn.Close();
        }
        //writeback
        SQLDAO.WriteConfig("_managed_local_preloads", JsonMapper.ToJson(managedFileName));
        NotificationCenter.Log("Update assets info finished --003");
    }
    /// <summary>
    /// Brings _skybox up to date with the .vskf files under Data and the .pskinf files under
    /// Download. Rows whose uri no longer resolves to a local file are deleted. Files not already
    /// represented are inserted.
    /// </summary>
    private static IEnumerator CheckSkyboxDB()
    {
        yield return null;
        //find local skybox json
        List<FileInfo> allsky = new List<FileInfo>();
        allsky.AddRange(new DirectoryInfo("Data").GetFiles("*.vskf", SearchOption.AllDirectories));
        allsky.AddRange(new DirectoryInfo("Download").GetFiles("*.pskinf", SearchOption.AllDirectories));

        //check valid path


        using (SQLiteConnection conn = SQLDAO.GetConnection())
        {
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.CommandText = "select uri from _skybox";
                cmd.Connection = conn;
                List<string> absoluteSkyboxs = new List<string>();
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var read_uri = reader.GetString(0);
                        // A row that still resolves locally removes every found file with the same
                        // bare name from the insert list, even a file in a different folder.
                        if (LocalAvailable(read_uri, out string path))                            
                        {                            
                            allsky.RemoveAll(sky => new FileInfo(path).Name.Equals(sky.Name));
                        }
                        else
                        {
                            // The reader is still open here, so rows to delete are only collected
                            // now and deleted after the reader is disposed.
                            absoluteSkyboxs.Add(read_uri);
                        }
                    }
                }
                if (absoluteSkyboxs.Count > 0)
                {
                    using (SQLiteTransaction trs = conn.BeginTransaction())
                    {
                        try
                        {
                            StringBuilder strb = new StringBuilder();
                            strb.AppendLine("Start remove absolute skyboxs");
                            foreach (var uri in absoluteSkyboxs)
                            {
                                cmd.CommandText = "delete from _skybox where uri = @uri";
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@uri", uri);

                                strb.AppendLine("\t" + cmd.CommandText);
                                cmd.ExecuteNonQuery();
                            }
                            strb.AppendLine("Finished excute remove cmds.");
                            trs.Commit();
                            NotificationCenter.Log(strb.ToString());
                        }
                        catch (Exception e)
                        {
                            NotificationCenter.LogError("一些问题导致不能正常的清理数据库");
                            NotificationCenter.LogError(e);
                            // The deletes are all-or-nothing. On failure the stale rows remain and
                            // the inserts below still run.
                            trs.Rollback();
                        }
                    }
                }

            }
            conn.Close();
        }

        //write skybox json to database
        using (SQLiteConnection conn = SQLDAO.GetConnection())
        {
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.Connection = conn;
                foreach (var item in allsky)
                {
                    var sky = JsonMapper.ToObject<SkyboxInfo>(File.ReadAllText(item.FullName));
                    // The third column is always written as 0 and the last two as empty strings.
                    // The stored uri is the file's full path, which is the value LocalAvailable
                    // checks on the next run.
                    cmd.CommandText = string.Format("insert into _skybox values (@name,@uri,{0},@thumb,'{1}','{2}')", 0, "", "");
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@name", sky.Name);
                    cmd.Parameters.AddWithValue("@uri", item.FullName);
                    cmd.Prepare();
                    // These inserts are not wrapped in a transaction or a try, so a bad file or
                    // bad Base64 stops the coroutine after the earlier rows have been written.
                    var bytes = Convert.FromBase64String(sky.ThumbnailData);
                    cmd.Parameters.Add("@thumb", System.Data.DbType.Binary, bytes.Length);
                    cmd.Parameters["@thumb"].Value = bytes;
                    cmd.ExecuteNonQuery();
                    Debug.Log(string.Format("Inert skyitem to DB:{0}", sky.Name));
                    cmd.Parameters.Clear();
                }                
            }
            conn.Close();
        }
    }

    /// <summary>
    /// Downloads remote-only files listed in the skybox and pprl tables, one at a time. Each
    /// download is started asynchronously, and the coroutine then polls a flag every frame until
    /// the callback reports completion.
    /// </summary>
    internal static IEnumerator VerifyUpdate()
    {
        yield return null;
        using (SQLiteConnection conn = SQLDAO.GetConnection())
        {
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // This reads the table named skybox (request_url column), which is a different
                // table from the _skybox table maintained above.
                cmd.CommandText = "select request_url from skybox";
                cmd.Connection = conn;                
                string rsp;
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var uri = reader.GetString(0);
                        // Rewrites the URL so that matches of the pattern ".vskf" become ".pskinf"
                        // before checking availability.
                        uri = System.Text.RegularExpressions.Regex.Replace(uri, ".vskf", ".pskinf");
                        if (FileAvailable(uri, out rsp))
                        {
                            NotificationCenter.LogFormat("Remotr enable {0}",rsp);
                            // FileAvailable already returns true for local files, so this inner
                            // check limits downloading to files that exist only remotely.
                            if (!LocalAvailable(uri, out rsp))
                            {
                                bool downloadFinished = false;
                                NotificationCenter.LogFormat("start download from remotr {0}",rsp);
                                // The callback receives the resulting local path. The flag is set
                                // whether or not the file arrived, so the wait loop below always
                                // ends once the callback runs.
                                RemoteResourceManager.DownloadToLocalAsync(uri, (dir) => {
                                    
                                    if (!File.Exists(dir))
                                    {
                                        Debug.LogWarningFormat("检查到服务器可用,但是无法下载:{0}", uri);                                        
                                    }
                                    else
                                    {                                        
                                        Debug.Log(string.Format("success download from server --{0}", uri));
                                    }
                                    downloadFinished = true;
                                });
                                // The reader and connection stay open across these frames. Each
                                // download runs to completion before the next row is read.
                                while (!downloadFinished)
                                {
                                    yield return new WaitForEndOfFrame();
                                }
                                yield return new WaitForEndOfFrame();
                            }
                        }
                        else
                            Debug.LogWarning(string.Format("absolute file {0}", uri));
                    }
                }
            }
            conn.Close();
        }

        using (SQLiteConnection conn = SQLDAO.GetConnection())
        {
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.CommandText = "select request_url from pprl";
                cmd.Connection = conn;
                string temp;
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var uri = reader.GetString(0);
                        // Unlike the skybox pass, the URL is used unchanged, and the remote check
                        // runs only after the local check fails.
                        if (!LocalAvailable(uri, out temp))
                        {
                            if (RemoteAvailable(uri, out temp))
                            {
                                bool downloadFinished = false;
                                RemoteResourceManager.DownloadToLocalAsync(uri, (dir) => {
                                    if (!File.Exists(dir))
                                        Debug.LogWarningFormat("检查到服务器可用,但是无法下载:{0}", uri);
                                    else 
                                        Debug.Log(string.Format("success download from server --{0}", uri));
                                    downloadFinished = true;
                                });
                                while (!downloadFinished)
                                {
                                    yield return new WaitForEndOfFrame();
                                }
                                yield return new WaitForEndOfFrame();
                            }
                            else
                                Debug.LogWarning(string.Format("absolute file {0}", uri));
                        }
                    }
                }
            }
            conn.Close();
        }
    }

    /// <summary>
    /// Resolves a bundle name through the stored relative path. The path is tried first relative to
    /// the working directory and then under Download/. If neither exists, the file is downloaded
    /// synchronously. The method returns false only when the index has no path for the name; after
    /// the download branch it returns true without checking the result.
    /// </summary>
    internal static bool TryRequestFileByName(string filename, out string realPath)
    {
        realPath = string.Empty;
        realPath = SQLDAO.GetRelativePathOfFile(filename);

        if (string.IsNullOrEmpty(realPath))
        {
            return false;
        }
        FileInfo fileInfo = new FileInfo(realPath);

        // A path stored for a Download file already starts with "Download/", so it resolves on the
        // first try. The prefixed try covers bare relative paths.
        if (fileInfo.Exists == false)
        {
            fileInfo = new FileInfo("Download/" + realPath);
        }

        if (fileInfo.Exists)
        {
            realPath = fileInfo.FullName;
        }
        else
        {
            var dir = RemoteResourceManager.DownloadToLocal(realPath);

            realPath = dir;
        }
        return true;
    }

    /// <summary>
    /// Resolves a referenced file to a local path. It tries, in order: the path as given, the path
    /// under Download/, a synchronous remote skybox download followed by a full index rebuild, and
    /// finally a recursive search of Download for any file with the same name, taking the first
    /// match.
    /// </summary>
    internal static bool TryRequestFile(string referenceFile, out string localpath)
    {
        // A .pskinf reference is never resolved. localpath is set to the same name with .vskf, but
        // the method still returns false, so callers must not rely on that path when false is
        // returned.
        if (referenceFile.EndsWith("pskinf")) {
            var path = VisionHelper.RemoveExtension(referenceFile) + ".vskf";
            localpath = path;
            return false;
        }
        
        localpath = referenceFile;
        if (File.Exists(referenceFile)) return true;
        
        var fileName = string.Format("Download/{0}",referenceFile);
        var local1 = new FileInfo(fileName);
        if (local1.Exists)
        {
            localpath = local1.FullName;
            return true;
        }

        if (SQLDAO.ExistRemoteSkyFile(referenceFile))
        {
            NotificationCenter.ShowWaittingPanel("请稍后", "正在下载文件 0%", 1);
            var dir = RemoteResourceManager.DownloadToLocal(referenceFile);
            // Rebuilding the index on this thread indexes the new file before the path is
            // returned, and it holds the waiting panel up for the whole rebuild.
            UpdateLocalDatabase();
            NotificationCenter.ClearWaittingPanel();

            localpath = dir;
            return true;
        }

        // Example: "skies/a.vskf" missing at every earlier step is matched by any file named
        // a.vskf anywhere under Download.
        var referencename = new FileInfo(referenceFile).Name;
        var fs = new DirectoryInfo("Download").GetFiles("*",SearchOption.AllDirectories);
        for (int i = 0; i < fs.Length; i++)
        {
            if (fs[i].Name.Equals(referencename))
            {
                localpath = fs[i].FullName;
                return true;
            }
        }      
        return false;
    }

    /// <summary>
    /// Checks only the file system. On success localpath is the input path or the full path under
    /// Download/. On failure it keeps the input unchanged.
    /// </summary>
    internal static bool LocalAvailable(string referenceFile, out string localpath)
    {
        localpath = referenceFile;
        if (File.Exists(referenceFile)) return true;
        var local1 = new FileInfo(string.Format("Download/{0}",referenceFile));
        if (local1.Exists)
        {
            localpath = local1.FullName;
            return true;
        }
        return false;
    }
    /// <summary>
    /// localpath just echoes the input. Only the result of SQLDAO.ExistRemoteFile matters.
    /// </summary>
    internal static bool RemoteAvailable(string referenceFile, out string localpath)
    {
        localpath = referenceFile;

        if (SQLDAO.ExistRemoteFile(referenceFile))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Prefers a local copy. When neither check succeeds, localpath is reset to an empty string
    /// rather than left as the input.
    /// </summary>
    internal static bool FileAvailable(string referenceFile, out string localpath)
    {
        if (LocalAvailable(referenceFile, out localpath)) { return true; }
        if (RemoteAvailable(referenceFile, out localpath)) { return true; }
        localpath = string.Empty;
        return false;
    }

    /// <summary>
    /// Loads every LocalBundleFiles row into a map keyed by name. The columns are read by position
    /// (name, path, size, sha_1), so the table's column order must stay the same. Two rows with the
    /// same name make Dictionary.Add throw.
    /// </summary>
    private static Dictionary<string, fileInfo> CollectDatabaseInfo()
    {
        var map = new Dictionary<string, fileInfo>();

        NotificationCenter.Log("Begain handle local files");
        using (SQLiteConnection conn = SQLDAO.GetConnection())
        {
            conn.Open();
            var strsql = "select * from LocalBundleFiles";
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.Connection = conn;
                cmd.CommandText = strsql;
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var info = new fileInfo
                        {
                            fileName = reader.GetString(0),
                            path = reader.GetString(1),
                            size = reader.GetInt64(2),
                            sha_1 = reader.GetString(3)
                        };
                        map.Add(info.fileName, info);
                    }
                }
            }
            conn.Close();
        }
        return map;
    }
    /// <summary>
    /// Returns a closure that captures the map and the shared command, so the caller must keep the
    /// command's connection and transaction open for as long as it is called. The string argument
    /// is the prefix whose length is cut from each full path to form the stored path.
    /// </summary>
    private static Action<List<FileInfo>, string> HandleFiles(Dictionary<string, fileInfo> maps, SQLiteCommand cmd)
    {
        float index = 0;        
        return new Action<List<FileInfo>, string>((collection, fname) =>
        {            
            foreach (FileInfo fileInfo in collection)
            {
                index++;
                // Rows are keyed by bare file name, so files with the same name in different
                // folders update the same row, and the last one processed wins.
                if (maps.ContainsKey(fileInfo.Name))
                {
                    string sha_1 = string.Empty;
                    cmd.CommandText = string.Format("select size,sha_1 from {0} where name = @name", LocalDB);
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@name", fileInfo.Name);
                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        // Hashing is skipped when the stored size equals the current size, and the
                        // stored SHA-1 is reused. A missing row or a size change makes the file be
                        // hashed again.
                        if (r.Read() && fileInfo.Length == r.GetInt64(0))
                        {
                            sha_1 = r.GetString(1);                                
                        }
                        else
                        {
                            //make files hash code & sha_1 checking.
                            sha_1 = RRPD_Tools.GetSHA_1(fileInfo);
                        }
                    }

                    // @name remains bound from the select above, and the new parameters are added
                    // alongside it, so this update needs no Clear.
                    cmd.CommandText = string.Format("update {0} set path=@path,size=@size,sha_1=@sha_1 where name = @name", LocalDB);
                    cmd.Parameters.AddWithValue("@path", fileInfo.FullName.Remove(0, fname.Length));
                    cmd.Parameters.AddWithValue("@size", fileInfo.Length);
                    cmd.Parameters.AddWithValue("@sha_1", sha_1);
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    cmd.CommandText = string.Format("insert into {0} (name,path,size,sha_1) values(@name,@path,@size,@sha_1)", LocalDB);
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@name", fileInfo.Name);
                    cmd.Parameters.AddWithValue("@path", fileInfo.FullName.Remove(0, fname.Length));
                    cmd.Parameters.AddWithValue("@size", fileInfo.Length);
                    cmd.Parameters.AddWithValue("@sha_1", RRPD_Tools.GetSHA_1(fileInfo));
                    cmd.ExecuteNonQuery();
                }
            }
        });
    }
    /// <summary>
    /// Both roots are resolved against the process working directory. The file lists are recursive
    /// and include every file type, not just bundles.
    /// </summary>
    private static void CollectFiles(out DirectoryInfo _dir1, out DirectoryInfo _dir2, out List<FileInfo> allfile, out List<FileInfo> allfile2)
    {
        var path1 = new DirectoryInfo("Data").FullName;
        var path2 = new DirectoryInfo("Download").FullName;

        _dir1 = new DirectoryInfo(path1);
        if (_dir1.Exists == false)
        {
            _dir1.Create();
        }
        _dir2 = new DirectoryInfo(path2);
        if (_dir2.Exists == false)
        {
            _dir2.Create();
        }

        allfile = new List<FileInfo>(_dir1.GetFiles("*", SearchOption.AllDirectories));
        allfile2 = new List<FileInfo>(_dir2.GetFiles("*", SearchOption.AllDirectories));
        NotificationCenter.LogFormat("Has found files count {0}", allfile.Count + allfile2.Count);
    }

    /// <summary>
    /// In-memory copy of one LocalBundleFiles row. It is distinct from System.IO.FileInfo, which
    /// this class also uses, and only the letter case tells the two names apart.
    /// </summary>
    private struct fileInfo
    {        
        public string fileName { get; set; }
        public string path { get; set; }
        public long size { get; set; }
        public string sha_1 { get; set; }
    }
}
