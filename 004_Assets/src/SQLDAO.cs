/*
 * Static data access over a local SQLite file, dataPlain.db, resolved against the working
 * directory. Each database method goes through GetConnection, which builds the database from the
 * SQL script in Managed/sqls.dll when the file is missing and then returns a fresh connection that
 * is not yet open. Each method then opens that connection, runs its commands and disposes it, so
 * no connection or other state is shared between calls. The tables used are _cfg (key/value
 * settings), ManagedPack and localbundlefiles (pack locations), _assets (thumbnails) and skybox.
 * Readconfig, TryReadconfig and WriteConfig form a simple key-value store on top of _cfg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Vision.RRRP;
using System.Data.SQLite;

public class SQLDAO
    {
        /// <summary>
        /// Checked with File.Exists relative to the current working directory. It must name the
        /// same file as the Data Source in Conncetion, or the first-run schema step and the real
        /// connections would work on different files.
        /// </summary>
        const string dbFile = "dataPlain.db";

        private static readonly string managedPacksTableName = "ManagedPack";

        private static string Conncetion = "Data Source=dataPlain.db";

        /// <summary>
        /// Compared against each property's type in GetUpdateString to decide whether that
        /// property's value is quoted.
        /// </summary>
        private static readonly Type type_string = typeof(string);

        /// <summary>
        /// Returns a new connection that is not yet open, and callers must open and dispose it.
        /// When the database file does not exist, opening a connection makes SQLite create it, and
        /// CreateConn fills it from the schema script before the real connection is returned. The
        /// script therefore runs only when the file is missing.
        /// </summary>
        internal static SQLiteConnection GetConnection()
        {
            if (!File.Exists(dbFile))
            {
                using (var conn = new SQLiteConnection(Conncetion))
                {
                    CreateConn(conn);
                }
            }

            return new SQLiteConnection(Conncetion);
        }

        /// <summary>
        /// Reads Managed/sqls.dll as plain SQL text and executes the whole text as one command on
        /// the passed connection, opening and closing the connection here. An exception from the
        /// read or from the SQL propagates to GetConnection's caller.
        /// </summary>
        private static void CreateConn(SQLiteConnection conn)
        {
            var sql = File.ReadAllText("Managed/sqls.dll");
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        public static void UpdateLocalFilesInformation()
        {

        }

        public static void QueryItemByName(string itemName)
        {
        }

        /// <summary>
        /// The match is exact and case-sensitive against the names stored in sqlite_master. A name
        /// in a different letter case returns false, even though SQLite itself treats table names
        /// case-insensitively.
        /// </summary>
        public static bool ExistTable(string tableName)
        {
            return GetTables().Contains(tableName);
        }

        private static List<string> GetTables()
        {
            return Get("table");
        }

        private static List<string> GetViews()
        {
            return Get("view");
        }

        /// <summary>
        /// Lists the names of user objects of one sqlite_master type, 'table' or 'view'. The IN
        /// list holds a single parameter, so each call matches only one type. Names starting with
        /// sqlite_ are skipped, and because _ is a LIKE wildcard, any name made of 'sqlite' plus
        /// one more character and then anything is skipped too. Returns an empty list when nothing
        /// matches.
        /// </summary>
        private static List<string> Get(string match = "table")
        {
            List<string> ret = new List<string>();

            using (var conn = GetConnection())
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = " SELECT name FROM sqlite_master WHERE type IN (@type) AND name NOT LIKE 'sqlite_%';";
                    cmd.Parameters.AddWithValue("@type", match);
                    using (var result = cmd.ExecuteReader())
                    {
                        while (result.Read())
                        {
                            ret.Add(result.GetString(0));
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Looks up the first _cfg row with the given key and returns its second column as the
        /// value, so the method relies on value being the second column of _cfg. On a miss it
        /// returns false and leaves value as the empty string. Returning from inside the using
        /// blocks still disposes the reader, the command and the connection.
        /// </summary>
        public static bool TryReadconfig(string key, out string value)
        {
            value = string.Empty;
            using (var conn = GetConnection())
            {
                conn.Open();

                using (var cmd = new SQLiteCommand("select * from _cfg where key = @key", conn))
                {
                    cmd.Parameters.AddWithValue("@key", key);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            value = reader.GetString(1);
                            return true;
                        }
                    }
                }

                conn.Close();
            }
            return false;
        }

        internal static string GetRelativePathOfFile(string filename)
        {
            var ret = string.Empty;
            using (var conn = GetConnection())
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "select request_url from managedpack where name = @name";
                    cmd.Parameters.AddWithValue("@name", filename);
                    var found = false;
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            ret = reader.GetString(0);
                            found = true;
                            UnityEngine.Debug.LogFormat("Found file {0} with {1} in DB", filename, ret);
                        }
                    }

                    if (found == false)
                    {
                        cmd.CommandText = "select path from localbundlefiles where name = @name";
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                ret = reader.GetString(0);
                                UnityEngine.Debug.LogFormat("Found file {0} with {1} in DB", filename, ret);
                            }
                        }
                    }
                }

                conn.Close();
            }
            return ret;
        }

        /// <summary>
        /// Fetches the thumbnail blob of the _assets row that matches both the object name and the
        /// bundle file name of info. When no row matches, it logs a warning and returns null, so
        /// callers must handle null.
        /// </summary>
        internal static byte[] GetThumbnailData(AssetInfo info)
        {
            byte[] ret = null;
            using (var conn = GetConnection())
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(conn))
                {
                    var SQLCMD = "select thumbnail from _assets where objectname = @objectname and bundleName = @bundleName;";
                    cmd.CommandText = SQLCMD;
                    cmd.Parameters.AddWithValue("@objectname", info.ObjectName);
                    cmd.Parameters.AddWithValue("@bundleName", info.BundleFileName);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            ret = (byte[])reader.GetValue(0);
                        }
                        else
                            UnityEngine.Debug.LogWarningFormat("Unable to load thumbnail from {0}", info.ObjectName);
                    }
                }
                conn.Close();
            }
            return ret;
        }

        /// <summary>
        /// Wrapper over TryReadconfig for callers that do not need to tell a missing key apart from
        /// a key stored with an empty value, since both give the empty string.
        /// </summary>
        internal static string Readconfig(string key)
        {
            if (TryReadconfig(key, out string result))
            {
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Inserts or updates a key. Inside one transaction it checks whether the key exists, then
        /// runs either an UPDATE or an INSERT with the same command. A null value is stored as the
        /// empty string.
        /// </summary>
        public static void WriteConfig(string key, string value, bool print = false)
        {
            using (var conn = GetConnection())
            {
                conn.Open();

                using (var trans = conn.BeginTransaction())
                {
                    var cmdText = "select * from _cfg where key = @key";
                    using (var cmd = new SQLiteCommand(cmdText, conn))
                    {
                        cmd.Parameters.AddWithValue("@key", key);
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                                cmdText = "update _cfg set value = @value where key = @key";
                            else
                                cmdText = "insert into _cfg (key,value) values(@key,@value);";
                            // The reader must be closed before the command can run again with new
                            // text. The loop waits up to 1000 ms, in 100 ms steps, for IsClosed,
                            // and throws an Exception("timeout") if it never becomes true.
                            reader.Close();
                            var timeout = 1000;
                            while (!reader.IsClosed)
                            {
                                System.Threading.Thread.Sleep(100);
                                timeout -= 100;
                                if (timeout <= 0)
                                    throw new Exception("timeout");
                            }
                        }
                        // @key is still bound from the SELECT, so only @value needs adding for
                        // either statement.
                        cmd.CommandText = cmdText;
                        cmd.Parameters.AddWithValue("@value", value ?? string.Empty);
                        cmd.ExecuteNonQuery();
                    }
                    // Nothing is written until Commit. If an exception comes before it, disposing
                    // the transaction leaves the change uncommitted.
                    trans.Commit();
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Registers an RRDItem in ManagedPack only when no row with the same name exists. An
        /// existing row is left as it is, not updated, and the early return still disposes the
        /// reader, the command and the connection.
        /// </summary>
        internal static void UpdateHandle(RRDItem bi)
        {
            using (var conn = GetConnection())
            {
                conn.Open();

                //确保只插入一条数据
                var strWhere = " where name = @name ";
                string txt = string.Format("select * from {0} {1}", managedPacksTableName, strWhere);
                using (var cmd = new SQLiteCommand(txt, conn))
                {
                    cmd.Parameters.AddWithValue("@name", bi.Name);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return;
                        }
                        else
                        {
                            // Version, Type and Access go straight into the SQL text through
                            // string.Format instead of as parameters, so their ToString output
                            // must already be a valid SQL literal, such as a plain number. The
                            // other columns are bound as parameters below.
                            txt = string.Format("insert into ManagedPack(name,sha_1,request_url,version,type,tags,access,uid,thumbnail,append) values(@name,@sha_1,@request_url,{0},{1},@tags,{2},@uid,@thumbnail,@append) ", bi.Version, bi.Type, bi.Access);
                        }
                        reader.Close();
                    }

                    // The command keeps @name from the existence check, so only the remaining
                    // parameters are added before the insert runs.
                    cmd.CommandText = txt;
                    cmd.Parameters.AddWithValue("@sha_1", bi.SHA_1);
                    cmd.Parameters.AddWithValue("@request_url", bi.RequestURL);
                    cmd.Parameters.AddWithValue("@tags", bi.Tags);
                    cmd.Parameters.AddWithValue("@uid", bi.uid);
                    cmd.Parameters.AddWithValue("@thumbnail", bi.Thumbnail);
                    cmd.Parameters.AddWithValue("@append", bi.Append);
                    cmd.ExecuteNonQuery();
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Checks the skybox table for a row whose request_url equals the result of
        /// VisionHelper.RemoveExtension on the path with .pskinf appended. Returns true as soon as
        /// one row matches and false otherwise; the selected tags value is never read.
        /// </summary>
        internal static bool ExistRemoteSkyFile(string referenceFile)
        {
            var found = false;
            using (var conn = GetConnection())
            {
                conn.Open();
                
                referenceFile = VisionHelper.RemoveExtension(referenceFile) + ".pskinf";
                var cmdTxt = "select tags from skybox where request_url = @request_url";
                using (var cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = cmdTxt;
                    cmd.Parameters.AddWithValue("@request_url", referenceFile);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            found = true;
                        }
                        else
                        {
                            found = false;
                        }
                    }
                }
                conn.Close();
            }
            return found;
        }

        /// <summary>
        /// Builds a comma-separated list of assignments from every public property of the object
        /// through reflection, in the order GetProperties returns them. Strings become Name =
        /// 'value' with single quotes doubled, and other types become Name = value using their
        /// ToString. Example: Name = O'Neil and Version = 3 give " Name = 'O''Neil', Version = 3".
        /// A null string gives Name = '', and a null non-string leaves nothing after the equals
        /// sign.
        /// </summary>
        public static string GetUpdateString(object bundleitem)
        {
            var properties = bundleitem.GetType().GetProperties();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < properties.Length; ++i)
            {
                var value = properties[i].GetValue(bundleitem);
                if (properties[i].PropertyType.Equals(type_string) && value != null)
                    value = ((string)value).Replace("'", "''");
                sb.Append(string.Format(properties[i].PropertyType.Equals(type_string) ? " {0} = '{1}'" : " {0} = {1}", properties[i].Name, value));
                if (i + 1 < properties.Length)
                    sb.Append(',');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Checks ManagedPack for a row whose request_url equals the reference path. A path ending
        /// in .pskinf is first rewritten by Regex.Replace, which turns every occurrence of pskinf
        /// into vskf, not only the one in the extension. For example, skins/a.pskinf becomes
        /// skins/a.vskf.
        /// </summary>
        internal static bool ExistRemoteFile(string referenceFile)
        {
            var found = false;
            using (var conn = GetConnection())
            {
                conn.Open();
                if (referenceFile.EndsWith(".pskinf"))
                {
                    referenceFile =
                        System.Text.RegularExpressions.Regex.Replace(
                                referenceFile, "pskinf", "vskf"
                                );
                }
                var cmdTxt = "select sha_1 from ManagedPack where request_url = @request_url";
                using (var cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = cmdTxt;
                    cmd.Parameters.AddWithValue("@request_url", referenceFile);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            found = true;
                        }
                        else
                        {
                            found = false;
                        }
                    }
                }
                conn.Close();
            }
            return found;
        }
    }
