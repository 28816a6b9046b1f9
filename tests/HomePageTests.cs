using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The home page online, from the start, against the vendor's servers' stand-in.</summary>
    public class HomePageTests
    {
        /// <summary>An action a second later, once the program has handled what was just logged.</summary>
        internal static string Later(string action)
        {
            // The sleep gives the program a second to finish with the line before the action is
            // returned.
            System.Threading.Thread.Sleep(1000);
            return action;
        }

        // 1 and 2. The home page lists the templates of the first category (taxonomy, then a page with thumbnails: its two,
        // not the other category's); "use"
        // downloads the template into Download/_template and opens it in the editor; back home, using it again opens the
        // downloaded file without fetching it again.
        [Fact]
        public void TemplateIsDownloadedOnceAndOpened()
        {
            const string template = "http://files.example/vision3d/templates/welcome.fsv";
            string downloaded = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download", "_template", "welcome.fsv");
            // The file is deleted so that the first use has to fetch it; the single-download check
            // below depends on this.
            File.Delete(downloaded);
            int opened = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
            {
                if (line.Contains("GET http://www.vendor.example/client/resource/fsvs-template2?"))
                    return Later("find DownAndUse\nclick DownAndUse"); // once the page's cards are shown
                // Each "0" is one opening: the first goes back home, the second ends the run
                // through done.
                return line == "0" && ++opened == 1 ? "click HomePage" : null; // "0": the editor restored the project
            }, done: _ => opened == 2);

            Assert.Equal(2, opened);
            Assert.Contains("GET http://www.templates.example/client/resource/fsvs-template2/taxonomy -> 200", log);
            Assert.Matches(@"GET http://www\.vendor\.example/client/resource/fsvs-template2\?catid=1&version=1&page=1&pagesize=\d+ -> 200", log);
            // DownAndUse lines logged before the click count the cards shown: the first category's
            // two only.
            Assert.Equal(2, Regex.Matches(log.Substring(0, log.IndexOf("[Player] click DownAndUse")), @"Prefab\(Clone\)/DownAndUse$", RegexOptions.Multiline).Count);
            // Exactly one download: the second use opens the file already in Download/_template.
            Assert.Single(Regex.Matches(log, Regex.Escape($"GET {template} -> 200")).Cast<Match>());
            Assert.True(File.Exists(downloaded));
            // The editor scene is loaded once for each use.
            Assert.Equal(2, Regex.Matches(log, Regex.Escape("[Player] scene 2 (Editor) loaded")).Count);
        }

        // A template whose file is gone from the server: its download shows in the download list, fails, is reported,
        // and nothing is opened, kept or listed among the recently used templates.
        [Fact]
        public void FailedDownloadIsReportedAndOpensNothing()
        {
            const string template = "http://files.example/vision3d/templates/gone.fsv";
            var (code, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("GET http://www.vendor.example/client/resource/fsvs-template2?") ? Later("click DownAndUse[1]") : // the second card
                line.Contains($"GET {template} -> 404") ? Later("click cancelDownload\nclose") : null); // the list's entry

            Assert.Equal(0, code);
            Assert.Contains($"(-01)Error download {template}", log);
            Assert.Contains("[Player] click cancelDownload", log);
            // The cancel button existed when it was clicked.
            Assert.DoesNotContain("no button to click", log);
            Assert.DoesNotContain("scene 2 (Editor) loaded", log);
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download", "_template", "gone.fsv")));
            Assert.DoesNotContain(objectDao.Database.GetOpenTemlate(), t => t.url == template); // not among the recently used templates
        }

        // The category filter, with the vendor's data of the test's own (two categories, two templates that
        // share a thumbnail): a click on the second category asks for its page; both cards get the shared thumbnail.
        [Fact]
        public void CategoryClickAsksForItsPageAndCardsShareAThumbnail()
        {
            // The vendor data is copied to a temporary folder so that the edits below leave the
            // shared data under BaseDirectory as it was.
            string data = Path.Combine(Path.GetTempPath(), "vision-vendor-data"), from = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorApi", "data");
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // The part after from keeps its leading separator, so plain concatenation rebuilds
                // the same relative path under data.
                Directory.CreateDirectory(Path.GetDirectoryName(data + file.Substring(from.Length)));
                File.Copy(file, data + file.Substring(from.Length), true);
            }
            // The literals use single quotes; Replace turns them into JSON's double quotes.
            File.WriteAllText(Path.Combine(data, "www.templates.example/client/resource/fsvs-template2/taxonomy"),
                "{'version':[{'id':1,'name':'免费版','key':'free'}],'category':[{'id':1,'name':'全部','count':{'free':2}},{'id':2,'name':'教育','count':{'free':2}}]}".Replace('\'', '"'));
            // Both entries carry the same thumbnail URL, so the second card asks for a thumbnail
            // the first one already requested.
            File.WriteAllText(Path.Combine(data, "www.vendor.example/client/resource/fsvs-template2"), "{'status':1,'data':[" + string.Join(",", new[] { "一", "二" }.Select(t =>
                $"{{'title':'{t}','url':'http://files.example/vision3d/templates/welcome.fsv','thumbnail':'http://files.example/vision3d/templates/welcome.png','access':'','watermark':''}}")).Replace('\'', '"') + "]}");

            var (code, log) = StartTests.RunPlayer("mode=high vendordata=" + data, line =>
                line.Contains("fsvs-template2?catid=1&") ? Later("click 教育") : line.Contains("fsvs-template2?catid=2&") ? Later("close") : null);

            Assert.Equal(0, code);
            Assert.Contains("[Player] click 教育", log);
            Assert.Matches(@"GET http://www\.vendor\.example/client/resource/fsvs-template2\?catid=2&version=1&page=1&pagesize=\d+ -> 200", log);
            Assert.DoesNotContain("Exception", log); // the second card's request for the shared thumbnail takes the first one's entry
        }

        // Help menu: "online help" opens the help page in the browser; "check for updates" asks the vendor and opens the
        // upgrade window (its buttons become clickable) with the newer version it serves. The QQ group entry, clicked under
        // the pointer, opens the group's page.
        [Fact]
        public void HelpMenuOpensHelpAndChecksForUpdates()
        {
            int checks = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("GET http://www.vendor.example/client/resource/fsvs-template2?") ? "click Cancel\nclick JoinQQGroupChatItem\nclick helpButton\nclick 在线帮助/btn\nclick helpButton\nclick 检查更新/btn" :
                line.Contains("GET http://files.vendor.example/vision3d/upgrade/latest-editor") && ++checks == 2 ? Later("click Ignore\nclose") : null);

            Assert.Contains("打开 https://jq.qq.com/?_wv=1027&k=GROUP_KEY_PLACEHOLDER", log);
            Assert.Contains("打开 http://www.help-center.example/help-517.html", log);
            Assert.Equal(2, checks);
            Assert.Contains("[Player] click Ignore", log);
            Assert.DoesNotContain("no button to click: Ignore", log);
        }

        // The window's control box on the home page: "maximise" toggles between the full work area and the normal
        // window (the host's window follows), "close" asks and ends the program.
        [Fact]
        public void ControlBoxResizesAndClosesTheWindow()
        {
            var (code, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? Later("click maxx\nclick maxx\nclick Cloex") : null);

            Assert.Equal(0, code);
            // Only window lines after the first maximise click count; each size is compared as
            // width times height.
            var sizes = Regex.Matches(log.Substring(log.IndexOf("[Player] click maxx")), @"\[Player\] window (\d+)x(\d+)").Cast<Match>()
                .Select(m => int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value)).ToList();
            Assert.Equal(2, sizes.Count);
            Assert.True(sizes[0] < sizes[1], log); // normal, then the full work area again
            Assert.Contains("[MessageBox] 退出程序: 是否退出程序", log);
        }

        // The title bar drags the window: pressed on it (its placeholder lies in the middle of its canvas), the pointer
        // moved and released, the window follows the pointer.
        [Fact]
        public void TitleBarDragsTheWindow()
        {
            string drag = null;
            var (code, log) = StartTests.RunPlayer("mode=high", line =>
            {
                var m = Regex.Match(line, @"\[Player\] window (\d+)x(\d+)");
                // Half the width and height give the window's centre, where the title bar's
                // placeholder lies; at 1280x720 the command is "drag 640 360 680 330".
                int x = m.Success ? int.Parse(m.Groups[1].Value) / 2 : 0, y = m.Success ? int.Parse(m.Groups[2].Value) / 2 : 0;
                // The drag keeps the last window size seen until HomePage is loaded.
                drag = m.Success ? $"drag {x} {y} {x + 40} {y - 30}" : drag;
                return line.Contains("[Player] scene 1 (HomePage) loaded") ? Later(drag + "\nclose") : null;
            });

            Assert.Equal(0, code);
            Func<string, Match> lastPosition = part => Regex.Matches(part, @"\[Player\] window \d+x\d+ at (-?\d+,-?\d+)").Cast<Match>().Last();
            // The baseline is the last position logged before the drag started.
            var before = lastPosition(log.Substring(0, log.IndexOf("[Player] drag"))).Groups[1].Value.Split(',').Select(int.Parse).ToArray();
            Assert.Equal($"{before[0] + 40},{before[1] + 30}", lastPosition(log).Groups[1].Value); // down the screen: up in Unity's y
        }

        // The help menu closes on any mouse click: its items are gone until it is opened again.
        [Fact]
        public void MenuClosesOnAnyClick()
        {
            var (code, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? Later("click helpButton\nmouse 10 10") :
                line.Contains("[Player] mouse 10 10") ? Later("click 在线帮助/btn\nclick helpButton\nclick 关于/btn\nclose") : null);

            Assert.Equal(0, code);
            // After that click the item is gone, so clicking it finds no button.
            Assert.Contains("[Player] no button to click: 在线帮助/btn", log);
            Assert.Contains("[Player] click 关于/btn", log);
            Assert.DoesNotContain("no button to click: 关于/btn", log);
        }
    }
}
