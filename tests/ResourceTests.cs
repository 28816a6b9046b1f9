using System.Data.SQLite;
using System.IO;
using UnityEngine;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Remote resources and the local bundle database, in the working folder the tests run in.</summary>
    public class ResourceTests
    {
        /// <summary>
        /// A new connection for each command, disposed when it is done.
        /// </summary>
        static void Sql(string command)
        {
            using (var conn = SQLDAO.GetConnection())
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(command, conn))
                    cmd.ExecuteNonQuery();
            }
        }

        // The local bundle database follows the files of Data/ and Download/: new files are found by name, a changed
        // one gets its new checksum, a file that is gone is no longer found.
        [Fact]
        public void LocalDatabaseFollowsDataAndDownload()
        {
            // Relative paths resolve against the tests' working folder, where Data/ and Download/
            // are scanned.
            Directory.CreateDirectory("Data/_scan");
            Directory.CreateDirectory("Download/_scan");
            File.WriteAllText("Data/_scan/one.ab", "one");
            File.WriteAllText("Download/_scan/two.ab", "two");
            LocalResourceManager.UpdateLocalDatabase();
            Assert.True(LocalResourceManager.TryRequestFileByName("one.ab", out var one));
            Assert.Equal(Path.GetFullPath("Data/_scan/one.ab"), one);
            Assert.True(LocalResourceManager.TryRequestFileByName("two.ab", out var two));
            Assert.Equal(Path.GetFullPath("Download/_scan/two.ab"), two);

            // New content, so the stored checksum must change at the next update.
            File.WriteAllText("Data/_scan/one.ab", "one, changed");
            File.Delete("Download/_scan/two.ab");
            LocalResourceManager.UpdateLocalDatabase();
            Assert.False(LocalResourceManager.TryRequestFileByName("two.ab", out _));
            using (var conn = SQLDAO.GetConnection())
            {
                conn.Open();
                // The stored sha_1 must equal one computed from the file as it is now.
                using (var cmd = new SQLiteCommand("select sha_1 from LocalBundleFiles where name = 'one.ab'", conn))
                    Assert.Equal(RRPD_Tools.GetSHA_1(new FileInfo("Data/_scan/one.ab")), (string)cmd.ExecuteScalar());
            }
        }

        // Remote resources: the vendor's update.json lists its resource files, each recorded in the database; a file
        // asked for by name is then downloaded into Download/ from the vendor.
        [Fact]
        public void RemoteListIsRecordedAndItsFileDownloaded()
        {
            EngineHost.Reset();
            using (new VendorApiHost())
            {
                // Clears what an earlier run left: the record and the downloaded file. The last
                // update time is set far back so the remote list is taken as new.
                Sql("delete from ManagedPack where name = 'placeholder_bundle'");
                SQLDAO.WriteConfig("_last_remote_update_time", "2000-01-01", false);
                File.Delete("Download/bundles/placeholder_bundle");
                DownloadHelper.CheckSUM();

                RemoteResourceManager.HandleRemoteJsonUpdate();
                // The record appears only after engine steps, so this waits for it.
                Assert.True(EngineHost.RunUntil(() => SQLDAO.GetRelativePathOfFile("placeholder_bundle") == "bundles/placeholder_bundle", 3000));
                Assert.True(LocalResourceManager.TryRequestFileByName("placeholder_bundle", out var path));
                Assert.Equal(Path.GetFullPath("Download/bundles/placeholder_bundle"), path);
                Assert.Equal(File.ReadAllBytes("VendorApi/data/files.example/vision3d/bundles/placeholder_bundle"), File.ReadAllBytes(path));
            }
        }

        // Downloads: a file is downloaded once and then read from the download cache (the server may be gone); a
        // failed request reports to its caller once, with nothing.
        [Fact]
        public void DownloadIsCachedAndAFailureIsReportedOnce()
        {
            const string file = "http://files.example/vision3d/bundles/placeholder_bundle";
            EngineHost.Reset();
            DownloadHelper.CheckSUM();
            byte[] first = null, again = null;
            int failures = 0;
            using (new VendorApiHost())
            {
                DownloadHelper.DownloadOrReload(file, data => first = data);
                // A null result counts 1 and anything else counts 100, so a total of exactly 1
                // means one call, with null.
                DownloadHelper.DownloadDataAsync("http://files.example/vision3d/no-such-file", data => failures += data == null ? 1 : 100);
                Assert.True(EngineHost.RunUntil(() => first != null && failures > 0, 3000));
                // More steps after the first report give a repeated callback the chance to show.
                EngineHost.Step(30);
            }
            Assert.Equal(File.ReadAllBytes("VendorApi/data/files.example/vision3d/bundles/placeholder_bundle"), first);
            Assert.Equal(1, failures);
            // The host is gone outside the using block, so this read can only come from the cache.
            DownloadHelper.DownloadOrReload(file, data => again = data);
            Assert.Equal(first, again);
        }
    }
}
