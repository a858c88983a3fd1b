/*
 * Runs the cache screen's start from end to end. Each test that uses the shared World first resets
 * it with World.Fresh or World.Started, then resolves CacheCanvasViewModel or a service from IoC,
 * and runs it to completion with World.Await. It then reads the status text, the cache files under
 * World.Data and the objects the services return. The tests cover the settings file, the order of
 * the fetch steps, a wrong key, development groups, an offline start from an earlier cache, a
 * failed fetch that must not be reused, download retries and the download queue filter. IoC keeps
 * state between calls: after Start, it gives back the active development. The culture test changes
 * the thread's culture and restores it in a finally block.
 */
using System.Globalization;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.LocalArea;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.Utilities.Download;
using BraviLor.Scripts.ViewModels;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Xunit;

namespace BraviLor.Tests
{
    // The cache screen's start, through CacheCanvasViewModel as ServiceLocator and IoC build it.
    public class CacheScreenTests
    {
        /// <summary>
        /// The handler is attached before Init runs, so no StatusMessage change is missed. It
        /// records every change in order. The helper returns Init's boolean together with the view
        /// model, so a test can also read the final StatusMessage and StatusDescription.
        /// </summary>
        private static (bool ok, List<string> messages, CacheCanvasViewModel vm) Start()
        {
            var vm = IoC.Resolve<CacheCanvasViewModel>();
            var messages = new List<string>();
            vm.PropertyChanged += (_, name) => { if (name == nameof(vm.StatusMessage)) messages.Add(vm.StatusMessage); };
            return (World.Await(vm.Init()), messages, vm);
        }

        /// <summary>
        /// Path of one cached service response. For example, Cache(1, "plots.txt") gives
        /// &lt;World.Data&gt;/1/ServiceCache/plots.txt.
        /// </summary>
        private static string Cache(int id, string file) => Path.Combine(World.Data, id.ToString(), "ServiceCache", file);

        /// <summary>
        /// The first start runs with no settings file: it fails but writes a default file that
        /// contains ApiUrl. The second start runs on a truncated file: it fails too, and the file
        /// is left byte for byte as written, not replaced with defaults.
        /// </summary>
        [Fact]
        public void MissingSettingsFileIsWrittenWithDefaultsABrokenOneIsKeptAndTheStartStops()
        {
            World.Fresh(settings: false);
            var (ok, _, vm) = Start();
            var file = Path.Combine(UnityEngine.Application.streamingAssetsPath, "settings.json");
            Assert.False(ok);
            Assert.Equal("Could not find the settings file.", vm.StatusMessage);
            Assert.StartsWith("A default settings file has been created for you.", vm.StatusDescription);
            Assert.Contains("\"ApiUrl\"", File.ReadAllText(file));

            // An unterminated JSON object, so the file cannot be parsed.
            const string broken = "{\"ApiUrl\": \"http://127.0.0.1";
            File.WriteAllText(file, broken);
            (ok, _, vm) = Start();
            Assert.False(ok);
            // Comparing one tuple checks both the message and the file's unchanged text in a
            // single assertion.
            Assert.Equal(("Could not load the settings file.", broken), (vm.StatusMessage, File.ReadAllText(file)));
        }

        [Fact]
        public void DevelopmentIsCachedStepByStepWithPlotsJoinedToContainersAndAssetsDownloaded()
        {
            World.Fresh();
            var completed = false;
            var vm = IoC.Resolve<CacheCanvasViewModel>();
            vm.DownloadCompleted += () => completed = true;
            var messages = new List<string>();
            var descriptions = new List<string>();
            vm.PropertyChanged += (_, name) =>
            {
                if (name == nameof(vm.StatusMessage)) messages.Add(vm.StatusMessage);
                if (name == nameof(vm.StatusDescription)) descriptions.Add(vm.StatusDescription);
            };
            // Init must return true. DownloadCompleted is read only after World.Wait(0.1f), not
            // straight after Init.
            Assert.True(World.Await(vm.Init()));
            World.Wait(0.1f);
            Assert.True(completed);
            var steps = new[] { "Getting Startup Information", "Getting Development Settings for", "Getting Theme for", "Getting Menu Data for",
                "Getting Plots for", "Getting Root Plot Containers for", "Getting Galleries for", "Getting Plot Listing Settings for",
                "Getting Local Area for", "Getting 3D Site Plan for", "Getting GDPR Info for", "Preparing to download...", "Downloading Assets" };
            // Each step prefix maps to the index of the first message that starts with it.
            // DoesNotContain(-1) requires every step to appear. Comparing with the sorted list
            // requires the steps to appear in the listed order. For example, [0, 1, 2] passes, but
            // [0, 2, 1] fails, which means theme came before development settings.
            var at = steps.Select(s => messages.FindIndex(m => m.StartsWith(s))).ToList();
            Assert.DoesNotContain(-1, at);
            Assert.Equal(at.OrderBy(i => i), at);
            // At least one progress description must read like "Downloaded ... of ...". The final
            // progress must equal 1 to three decimal places.
            Assert.Contains(descriptions, d => d.StartsWith("Downloaded ") && d.Contains(" of "));
            Assert.Equal(1f, vm.DownloadProgress, 3);
            // Each of the eleven services must have left a .txt response in development 1's
            // ServiceCache folder.
            foreach (var file in new[] { "startup", "developmentSettingsService", "theme", "menuItems", "plots", "rootPlotContainer",
                         "galleries", "plotListingSettings", "localArea", "siteplan3D", "gdprInfo" })
                Assert.True(File.Exists(Cache(1, file + ".txt")), file);

            var development = IoC.Resolve<ApplicationViewModel>().ActiveDevelopmentInfo;
            var plots = IoC.Resolve<IGetPlotsService>().Get(development).Result;
            // Every plot that has a parent must be listed in that parent's SubPlots. The root
            // container's AllSubPlots must hold as many entries as the plot list, so the joined
            // tree accounts for every plot.
            Assert.All(plots.Where(p => p.Parent != null), p => Assert.Contains(p, p.Parent.SubPlots));
            var site = IoC.Resolve<IGetRootPlotContainersService>().Get(development).Result.First();
            Assert.Equal(plots.Count, site.AllSubPlots.Count);

            var theme = IoC.Resolve<IGetThemeService>().Get(development).Result;
            // The background image's CachedUrl must name an existing file. After GetFullPath
            // normalises it, the path must lie under development 1's TemplateAssets folder.
            Assert.True(File.Exists(theme.themeAssets.BackgroundImage.CachedUrl));
            Assert.StartsWith(Path.Combine(World.Data, "1", "TemplateAssets"), Path.GetFullPath(theme.themeAssets.BackgroundImage.CachedUrl));
            // Each asset folder of development 1 must hold at least one downloaded file.
            foreach (var folder in new[] { "MenuAssets", "PlotAssets", "PlotContainerAssets", "Siteplan3D" })
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(World.Data, "1", folder)));
        }

        /// <summary>
        /// With a wrong registration key, the startup service fails: the status names that service
        /// and contains 401. No message starting "Getting Theme" appears, so no later step ran.
        /// </summary>
        [Fact]
        public void WrongRegistrationKeyShowsTheServiceMessageAndStops()
        {
            World.Fresh(key: "wrong-key");
            var (ok, messages, vm) = Start();
            Assert.False(ok);
            Assert.StartsWith("There's a problem with Getting Startup InformationService.", vm.StatusMessage);
            Assert.Contains("401", vm.StatusMessage);
            Assert.DoesNotContain(messages, m => m.StartsWith("Getting Theme"));
        }

        /// <summary>
        /// For the group set up by World.Fresh(3, Api.Key3), developments 1 and 2 both get a plots
        /// cache. The active development ends as 2, the last one, and its TemplateAssets holds
        /// idle.mp4.
        /// </summary>
        [Fact]
        public void DevelopmentGroupCachesEverySubDevelopmentAndActivatesTheLast()
        {
            World.Fresh(3, Api.Key3);
            var (ok, _, _) = Start();
            Assert.True(ok);
            Assert.True(File.Exists(Cache(1, "plots.txt")));
            Assert.True(File.Exists(Cache(2, "plots.txt")));
            Assert.Equal(2, IoC.Resolve<ApplicationViewModel>().ActiveDevelopmentInfo.Id);
            Assert.True(File.Exists(Path.Combine(World.Data, "2", "TemplateAssets", "idle.mp4")));
        }

        [Fact]
        public void AContainerWithoutAnInteractiveAssetIsCached()
        {
            World.Started();
            var development = IoC.Resolve<ApplicationViewModel>().ActiveDevelopmentInfo;
            // Each Single() throws unless there is exactly one root container and it has exactly
            // one sub-container. Setting the asset to null only affects the next Start if that
            // start works on the same object this service call returned.
            World.Await(IoC.Resolve<IGetRootPlotContainersService>().Get(development)).Single().SubPlotContainers.Single().InteractiveAsset = null;

            Assert.True(Start().ok);
        }

        /// <summary>
        /// The comma culture treats "." as a group separator. Under it, double.Parse("52.5") with
        /// default styles would give 525. The asserted values can only hold if the string
        /// coordinates are read culture-independently.
        /// </summary>
        [Fact]
        public void LocalAreaCoordinatesReadTheSameWhereTheDecimalSeparatorIsAComma()
        {
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            (comma.NumberFormat.NumberDecimalSeparator, comma.NumberFormat.NumberGroupSeparator) = (",", ".");
            CultureInfo.CurrentCulture = comma;
            try
            {
                var area = JsonConvert.DeserializeObject<LocalAreaApiResultModel>(
                    "{'Latitude':'52.5','Longitude':'-1.25','LocalAreaCategories':[],'POIs':[{'Latitude':'52.25','Longitude':'-1.5'}]}").FromApi();
                // As asserted, a POI's Location.x holds the latitude and Location.y holds the
                // longitude.
                Assert.Equal((52.5, -1.25, 52.25, -1.5), (area.CenterLatitude, area.CenterLongitude, area.PoiList[0].Location.x, area.PoiList[0].Location.y));
            }
            finally
            {
                // Puts the thread's culture back even when an assertion throws, so later tests on
                // the thread parse normally.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OfflineStartLoadsEveryServiceFromTheCacheOfAnEarlierStart()
        {
            // The first start runs online and fills World.Data's cache. The second world reuses
            // that folder with online set to false and an ApiUrl on local port 9.
            World.Fresh();
            Assert.True(Start().ok);
            var data = World.Data;

            World.Fresh(online: false, data: data, apiUrl: "http://127.0.0.1:9/");
            var (ok, messages, _) = Start();
            Assert.True(ok);
            // The offline notice must be among the recorded messages. Plots, local area and root
            // containers must then come back from the cache.
            Assert.Contains("No Internet Connection \n Trying to Load From Local Cache", messages);
            var development = IoC.Resolve<ApplicationViewModel>().ActiveDevelopmentInfo;
            Assert.NotEmpty(IoC.Resolve<IGetPlotsService>().Get(development).Result);
            Assert.NotNull(IoC.Resolve<IGetLocalAreaService>().Get(development).Result);
            Assert.NotEmpty(IoC.Resolve<IGetRootPlotContainersService>().Get(development).Result);

            // GDPR text that was never cached (a locked development's) is left empty rather than ending the start.
            File.Delete(Cache(1, "gdprInfo.txt"));
            World.Fresh(online: false, data: data, apiUrl: "http://127.0.0.1:9/");
            Assert.True(Start().ok);
        }

        [Fact]
        public void FailedSitePlan3dFetchIsReportedAndNotKeptForTheSession()
        {
            World.Fresh();
            // Settings are loaded first, so that AppSettings.ApiUrl can be switched on the same
            // instance the service reads.
            var settings = IoC.Resolve<SettingsService>();
            Assert.True(World.Await(settings.LoadSettings()));
            var service = IoC.Resolve<IGetSitePlan3dService>();
            var development = new DevelopmentInfo { Id = 1, RegistrationKey = Api.Key1 };
            settings.AppSettings.ApiUrl = "http://127.0.0.1:9/";
            var failed = service.Get(development);
            // World.Run runs until the task completes. The task must end faulted because nothing
            // answers at the changed ApiUrl.
            World.Run(() => failed.IsCompleted);
            Assert.True(failed.IsFaulted);

            settings.AppSettings.ApiUrl = Api.Url;
            // The same service instance, back on the real URL, must return data. This shows the
            // faulted result was not kept and handed out again.
            Assert.NotEmpty(World.Await(service.Get(development)));
        }

        // A client whose every asset download fails, as when the server drops the connection.
        private class FailingApiClient : IApiClient
        {
            /// <summary>
            /// Counts DownloadAsset calls, including ones that throw.
            /// </summary>
            public int Downloads;
            public bool Authenticated = true;
            /// <summary>
            /// Returns Authenticated whatever the attempt count and interval.
            /// </summary>
            public UniTask<bool> Authenticate(int attempts, float intervalSeconds) => new(Authenticated);
            /// <summary>
            /// Request and Post throw, so a download path that reaches them shows up as a test
            /// failure.
            /// </summary>
            public UniTask<string> Request(string requestUri) => throw new NotSupportedException();
            public UniTask<HttpResponseMessage> Post(string requestUri, StringContent content) => throw new NotSupportedException();
            public UniTask<List<DownloadItem>> GetAssetSizes(List<DownloadItem> items, CancellationToken token)
            {
                // Gives every item the size 10 and hands back the same list.
                items.ForEach(i => i.Size = 10);
                return new(items);
            }
            public UniTask<DownloadResult> DownloadAsset(DownloadItem item, IProgress<DownloadItem> progress, CancellationToken token)
            {
                // The count goes up before the exception, so failed attempts are counted too.
                Downloads++;
                throw new HttpRequestException("connection reset");
            }
        }

        [Fact]
        public void FailingDownloadIsRetriedThenReportedAsFailed()
        {
            World.Fresh();
            var client = new FailingApiClient();
            var messages = new List<string>();
            var progress = new Progress<DownloadStatus>(s => messages.Add(s.Message));
            var item = new DownloadItem(new CachedAsset { DownloadUrl = "http://x/AssetsApi/a.png" }, World.Data, 0);
            // Both numeric arguments are 2. The client then sees three download calls, which is
            // the first try plus two re-attempts, and the retry message names a 2-second wait.
            var downloaded = World.Await(new DownloadManager(client).TryDownload(new List<DownloadItem> { item }, progress, 2, 2, default));
            // Progress<T> delivers its reports asynchronously, so the test waits before reading
            // messages. Otherwise the last reports could still be on their way.
            World.Wait(0.1f);

            Assert.False(downloaded);
            Assert.Equal(3, client.Downloads);
            Assert.Contains("Download failed. Re-attempting in 2 seconds...", messages);
            Assert.Equal("Download failed.", messages.Last());

            // When authentication fails, TryDownload returns false. The last description is the
            // credentials message, and DownloadAsset is never called.
            client = new FailingApiClient { Authenticated = false };
            var descriptions = new List<string>();
            progress = new Progress<DownloadStatus>(s => descriptions.Add(s.MessageDescription));
            Assert.False(World.Await(new DownloadManager(client).TryDownload(new List<DownloadItem> { item }, progress, 2, 2, default)));
            World.Wait(0.1f);
            Assert.Equal("Authentication failed with the server.\nPlease check your credentials.", descriptions.Last());
            Assert.Equal(0, client.Downloads);
        }

        [Fact]
        public void DownloadQueueLeavesOutAssetsAlreadyDownloadedAndFetchesSharedFilesOnce()
        {
            World.Fresh();
            var folder = Path.Combine(World.Data, "a");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "done.png"), "x");
            // The file name comes from the URL. Item("", folder) therefore gives a URL with no
            // file name.
            DownloadItem Item(string name, string path) => new(new CachedAsset { DownloadUrl = "http://x/" + name }, path, 0);
            var queue = new List<DownloadItem> { Item("done.png", folder), Item("new.png", folder), Item("new.png", World.Data), Item("", folder) };

            // done.png already exists in the folder and is left out. The two new.png entries yield
            // a single item. The entry with no name is dropped.
            var items = queue.FilterDownloadQueue();

            Assert.Equal(new[] { "new.png" }, items.Select(i => i.FileName));
            // FilterDownloadQueue changes the input items too: the duplicate queued for World.Data
            // now points at the folder of the copy being fetched.
            Assert.Equal(folder, queue[2].path);
        }
    }
}
