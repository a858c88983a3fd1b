/*
 * Prepares the app before it runs. It loads settings and fetches startup info for the configured
 * development. Then, for that development or for each sub-development of a group, it calls the
 * data services in a fixed order and downloads their assets into per-development folders under the
 * persistent data path. Fetched data lives in private fields that later steps read, and
 * _cacheInProgressDevelopment decides which development every call uses. Status text and progress
 * go out through the three properties. Destroy stops the chain through a flag and the shared
 * token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.Utilities.Download;
using Cysharp.Threading.Tasks;

namespace BraviLor.Scripts.ViewModels
{
    public class CacheCanvasViewModel : ViewModel<CacheCanvasViewModel>
    {
        /// <summary>
        /// Raised once, at the end of a successful Init, after the active development has been
        /// loaded; a failed run never raises it.
        /// </summary>
        public System.Action DownloadCompleted;

        private float _downloadProgress;
        public float DownloadProgress
        {
            get => _downloadProgress;
            set => SetProperty(ref _downloadProgress, value);
        }
        private string _statusMessage;
        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }
        private string _statusDescription;
        public string StatusDescription
        {
            get => _statusDescription;
            set => SetProperty(ref _statusDescription, value);
        }

        private readonly IGetMenuItemsService _menuItemsService;
        private readonly IGetThemeService _themeService;
        private readonly IGetPlotsService _plotsService;
        private readonly IGetRootPlotContainersService _rootPlotContainerService;
        private readonly IGetLocalAreaService _localAreaService;
        private readonly IGetSitePlan3dService _sitePlan3dService;
        private readonly IGdprInfoService _gdprInfoService;
        private readonly IGetGalleriesService _galleriesService;
        private readonly IGetRootDevelopmentInfoService _rootDevelopmentInfoService;
        private readonly IGetPlotListingSettingsService _plotListingSettingsService;
        private readonly IGetDevelopmentSettingsService _developmentSettingsService;
        private readonly ApplicationViewModel _appViewModel;
        private readonly SettingsService _settingsService;
        private readonly IDownloadManager _downloadManager;
        private readonly IFileUtility _fileUtility;
        private readonly string _localFolder;
        /// <summary>
        /// Set only by Destroy; CallServices checks it after each service call and returns false
        /// once it is true.
        /// </summary>
        private bool _isCancelled;
        /// <summary>
        /// Shared by the startup delay in Init and the asset download, and cancelled in Destroy; it
        /// is created once and stays cancelled, so a later Init on the same instance gets an
        /// already cancelled token.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// These fields hold the data fetched for the development being cached; each service call
        /// overwrites its own field, and CacheAssets clears the collected lists before a new pass.
        /// </summary>
        private Theme _theme = new Theme();
        private readonly List<CachedAsset> _navigationItemAssets = new List<CachedAsset>();
        private List<Plot> _plots = new List<Plot>();
        private readonly List<PlotType> _plotTypes = new List<PlotType>();
        private List<PlotContainer> _rootPlotContainers = new List<PlotContainer>();
        private List<PlotContainer> _plotContainers = new List<PlotContainer>();
        private List<Gallery> _galleries = new List<Gallery>();
        private List<Siteplan3D> _sitePlans3D = new List<Siteplan3D>();
        private readonly List<DownloadItem> _downloadQueue = new List<DownloadItem>();
        /// <summary>
        /// The development that every Get call and asset folder uses; CacheDevelopment sets it, and
        /// after a group loop it holds the last sub-development.
        /// </summary>
        private DevelopmentInfo _cacheInProgressDevelopment;
        private NavigationItem _rootNavigationItem;
        /// <summary>
        /// Set by DetectModuleExistence from the menu tree; _hasSitePlan and _hasAvailability
        /// decide whether AssignPlots links plots to containers.
        /// </summary>
        private bool _hasSitePlan;
        private bool _hasSitePlan3D;
        private bool _hasAvailability;
        private bool _hasLocalArea;


        public CacheCanvasViewModel(
            IGetMenuItemsService menuItemsService, 
            IGetThemeService themeService,
            IGetPlotsService plotsService,
            IGetRootPlotContainersService rootPlotContainerService,
            IGetLocalAreaService localAreaService,
            IGetSitePlan3dService sitePlan3dService,
            IGdprInfoService gdprInfoService,
            IGetGalleriesService galleriesService,
            IGetRootDevelopmentInfoService rootDevelopmentInfoService,
            IGetPlotListingSettingsService plotListingSettingsService,
            IGetDevelopmentSettingsService developmentSettingsService,
            ApplicationViewModel appViewModel, 
            SettingsService settingsService,
            IDownloadManager downloadManager)
        {
            _appViewModel = appViewModel;
            _settingsService = settingsService;
            _downloadManager = downloadManager;
            _menuItemsService = menuItemsService;
            _themeService = themeService;
            _plotsService = plotsService;
            _rootPlotContainerService = rootPlotContainerService;
            _localAreaService = localAreaService;
            _sitePlan3dService = sitePlan3dService;
            _gdprInfoService = gdprInfoService;
            _galleriesService = galleriesService;
            _rootDevelopmentInfoService = rootDevelopmentInfoService;
            _plotListingSettingsService = plotListingSettingsService;
            _developmentSettingsService = developmentSettingsService;

            // Root of every cache folder, laid out as <persistent data path>/<development
            // id>/<subfolder>.
            _localFolder = UnityEngine.Application.persistentDataPath;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Runs the whole startup and reports success as a bool; a failing step has usually written
        /// its own status text before false comes back, and the catch below handles any exception
        /// thrown inside the try.
        /// </summary>
        public async UniTask<bool> Init()
        {
            // A missing or unreadable settings file stops startup here, since every later step
            // reads AppSettings.
            if (!await LoadAppSettings()) return false;

            // Without a connection the run still goes ahead, with IsLoadingFromCache set; the
            // one-second delay sits outside the try, so cancelling through Destroy during it
            // throws out of Init instead of returning false.
            if (!Utils.CheckInternet())
            {
                StatusMessage = "No Internet Connection \n Trying to Load From Local Cache";
                _settingsService.AppSettings.IsLoadingFromCache = true;
                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: _cancellationTokenSource.Token);
            }

            try
            {
                StatusMessage = "Start Calling Services";
                var developmentStartupInfo = await GetDevelopmentStartupInfo();
                if (developmentStartupInfo == null) return false;

                _appViewModel.RootDevelopmentInfo = developmentStartupInfo;

                // A plain development is cached and then loaded; a group caches each
                // sub-development in turn and stops at the first that fails. Any other type skips
                // both branches and still raises DownloadCompleted.
                if (developmentStartupInfo.Type == DevelopmentType.Development)
                {
                    if (!await CacheDevelopment(developmentStartupInfo)) return false;
                    await LoadDevelopment(_cacheInProgressDevelopment);
                }
                else if (developmentStartupInfo.Type == DevelopmentType.DevelopmentGroup)
                {
                    var subDevs = developmentStartupInfo.DevelopmentGroupInfo.SubDevelopments;

                    foreach (var subDevStartupInfo in subDevs)
                    {
                        if (!await CacheDevelopment(subDevStartupInfo)) return false;
                    }
                    
                    // After the loop _cacheInProgressDevelopment holds the last sub-development,
                    // so that is the one loaded as active; with an empty list it keeps its earlier
                    // value, null on a first run.
                    await LoadDevelopment(_cacheInProgressDevelopment);
                }

                DownloadCompleted?.Invoke();
            }
            catch (Exception e)
            {
                // Reached by exceptions escaping the steps, including the one GetPlots rethrows;
                // the generic text replaces whatever status the failing step had written.
                StatusMessage = "Failed to start.";
                StatusDescription = "App could not start correctly.\nPlease restart to try again.";
                UnityEngine.Debug.Log(e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when LoadSettings reports success. An exception is reported as an
        /// invalid file; a false result saves the settings through SaveSettings and still returns
        /// false, so startup stops until the written file is edited.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> LoadAppSettings()
        {
            StatusMessage = "Loading Settings";
            try
            {
                if (await _settingsService.LoadSettings()) return true;
            }
            catch (Exception e)
            {
                StatusMessage = "Could not load the settings file.";
                StatusDescription = "Please check the validity of the settings file, and try again.";
                UnityEngine.Debug.LogError(e);
                return false;
            }

            await _settingsService.SaveSettings();

            StatusMessage = "Could not find the settings file.";
            StatusDescription = "A default settings file has been created for you.\nPlease edit it with correct settings.";

            return false;
        }

        /// <summary>
        /// Makes the given development both the active one and the target of all service calls,
        /// then fetches its data and downloads its assets; the service calls must finish first
        /// because the asset steps read the fields they fill.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CacheDevelopment(DevelopmentInfo developmentStartupInfo)
        {
            _appViewModel.ActiveDevelopmentInfo = developmentStartupInfo;
            _cacheInProgressDevelopment = developmentStartupInfo;
            if (!await CallServices()) return false;
            if (!await CacheAssets())
            {
                UnityEngine.Debug.Log($"Failed to cache development {developmentStartupInfo.Id}: {developmentStartupInfo.Name}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches full info for the development through the root development service and makes it
        /// active, replacing the startup info that CacheDevelopment set.
        /// </summary>
        private async System.Threading.Tasks.Task LoadDevelopment(DevelopmentInfo developmentInfo)
        {
            _appViewModel.ActiveDevelopmentInfo = await _rootDevelopmentInfoService.Get(developmentInfo);
        }

        /// <summary>
        /// Builds a request from the configured id and registration key; any service exception
        /// becomes a status message and a null return, which Init treats as failure.
        /// </summary>
        private async System.Threading.Tasks.Task<RootDevelopmentInfo> GetDevelopmentStartupInfo()
        {
            StatusMessage = "Getting Startup Information";
            try
            {
                var developmentInfo = new DevelopmentInfo
                {
                    Id = _settingsService.AppSettings.DevelopmentId,
                    RegistrationKey = _settingsService.AppSettings.DevelopmentRegistrationKey
                };
                return await _rootDevelopmentInfoService.Get(developmentInfo);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Getting Startup InformationService. \n " + e.Message;
                return null;
            }
        }

        /// <summary>
        /// The order matters: GetMenuData sets the module flags and GetPlots fills _plots before
        /// GetRootPlotContainers uses both to link plots. Each call is followed by a cancellation
        /// check, so Destroy takes effect between calls, never inside one.
        /// </summary>
        async System.Threading.Tasks.Task<bool> CallServices()
        {
            if (!await GetDevelopmentSettings() || _isCancelled) return false;
            if (!await GetTheme() || _isCancelled) return false;
            if (!await GetMenuData() || _isCancelled) return false;
            if (!await GetPlots() || _isCancelled) return false;
            if (!await GetRootPlotContainers() || _isCancelled) return false;
            if (!await GetGalleries() || _isCancelled) return false;
            if (!await GetPlotListingSettings() || _isCancelled) return false;
            if (!await GetLocalArea() || _isCancelled) return false;
            if (!await GetSitePlan3D() || _isCancelled) return false;
            if (!await GetGdprInfo() || _isCancelled) return false;

            return true;
        }

        async System.Threading.Tasks.Task<bool> GetDevelopmentSettings()
        {
            StatusMessage = $"Getting Development Settings for {_cacheInProgressDevelopment.Name}";
            try
            {
                // The result is discarded; only an exception makes this step fail. The local area,
                // plot listing and GDPR steps work the same way.
                await _developmentSettingsService.Get(_cacheInProgressDevelopment);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get Development Settings service. \n " + e.Message;
                return false;
            }
            return true;
        }

        async System.Threading.Tasks.Task<bool> GetTheme()
        {
            StatusMessage = "Getting Theme for " + _cacheInProgressDevelopment.Name;
            try
            {
                // Kept for the asset pass, which queues its logos and videos and looks up plot
                // status names in its status list.
                _theme = await _themeService.Get(_cacheInProgressDevelopment);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get Theme service. \n " + e.Message;
                return false;
            }

            return true;
        }

        async System.Threading.Tasks.Task<bool> GetMenuData()
        {
            StatusMessage = "Getting Menu Data for " + _cacheInProgressDevelopment.Name;
            try
            {
                // The menu tree is kept for CacheNavigationItemAssets and scanned right away for
                // which modules it contains.
                _rootNavigationItem = await _menuItemsService.Get(_cacheInProgressDevelopment);
                DetectModuleExistence(_rootNavigationItem);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get Menu Data service. \n " + e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans the flattened menu once, and a Siteplan or a Masterplan item both count as a site
        /// plan. Example: a menu holding only LocalArea and Asset items leaves _hasSitePlan and
        /// _hasAvailability false, so AssignPlots skips linking.
        /// </summary>
        private void DetectModuleExistence(NavigationItem rootMenuItem)
        {
            var allNavItems = rootMenuItem.AllItems().ToList();
            _hasSitePlan = allNavItems
                .Any(item => item.Type is NavigationItemType.Siteplan or NavigationItemType.Masterplan);
            _hasSitePlan3D = allNavItems.Any(item => item.Type is NavigationItemType.Siteplan3d);
            _hasAvailability = allNavItems.Any(item => item.Type is NavigationItemType.Availability);
            _hasLocalArea = allNavItems.Any(item => item.Type is NavigationItemType.LocalArea);
        }

        async System.Threading.Tasks.Task<bool> GetPlots()
        {
            StatusMessage = "Getting Plots for " + _cacheInProgressDevelopment.Name;
            try
            {
                _plots = await _plotsService.Get(_cacheInProgressDevelopment);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get Plots service. \n " + e.Message;
                // This step rethrows instead of returning false, so a plot failure reaches the
                // catch in Init, whose generic message overwrites the one set here.
                throw;
            }
            return true;
        }

        async System.Threading.Tasks.Task<bool> GetGalleries()
        {
            StatusMessage = "Getting Galleries for " + _cacheInProgressDevelopment.Name;
            try
            {
                _galleries = await _galleriesService.Get(_cacheInProgressDevelopment);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get Galleries service. \n " + e.Message;
                return false;
            }
            return true;
        }

        async System.Threading.Tasks.Task<bool> GetRootPlotContainers()
        {
            StatusMessage = "Getting Root Plot Containers for " + _cacheInProgressDevelopment.Name;
            try
            {
                _rootPlotContainers = await _rootPlotContainerService.Get(_cacheInProgressDevelopment);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get Root Plot Containers service. \n " + e.Message;
                return false;
            }

            // The step succeeds only if linking plots to containers also succeeds.
            return AssignPlots();
        }

        /// <summary>
        /// Links plots to containers only when a site plan or availability module exists; otherwise
        /// it returns true and changes nothing. A missing plot throws inside the helpers, and that
        /// exception becomes a status message and false.
        /// </summary>
        private bool AssignPlots()
        {
            if (!_hasSitePlan && !_hasAvailability)
                return true;
            try
            {
                AssignPlotsToInteractiveRegions();
                AssignAllPlotPropertyForAllContainers();
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with associating plot containers with plots \n " + e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Flattens every root container tree into _plotContainers. For each region that targets a
        /// plot, it adds the plot to its container and sets the plot's Parent. Regions that target
        /// a container, and containers without an interactive asset, are skipped. A TargetId that
        /// matches no plot throws. If two containers point at the same plot, Parent ends as the
        /// later one.
        /// </summary>
        void AssignPlotsToInteractiveRegions()
        {
            _plotContainers = new List<PlotContainer>();
            foreach (var rootPlotContainer in _rootPlotContainers)
            {
                _plotContainers = _plotContainers.Concat(rootPlotContainer.AllSubContainers()).ToList();
            }

            foreach (var plotContainer in _plotContainers)
            {
                // Reset first, so a container never keeps plots from an earlier pass; containers
                // without an interactive asset still end with an empty list rather than stale
                // contents.
                plotContainer.SubPlots = new List<Plot>();
                if (plotContainer.InteractiveAsset == null) continue;
                foreach (var region in plotContainer.InteractiveAsset.Regions)
                {
                    if (region.IsTargetAContainer) continue;

                    var plot = _plots.Find(plot => plot.Id == region.TargetId);
                    if (plot == null)
                        throw new Exception(
                            $"Can't find a plot with interactive region id {region.TargetId} in plot container named:{plotContainer.Name}");

                    plotContainer.SubPlots.Add(plot);
                    plot.Parent = plotContainer;
                }
            }
        }

        /// <summary>
        /// A second pass that runs only after every container's SubPlots has been filled; it stores
        /// the result of AllSubPlots() on each container.
        /// </summary>
        private void AssignAllPlotPropertyForAllContainers()
        {
            foreach (var plotContainer in _plotContainers)
            {
                plotContainer.AllSubPlots = plotContainer.AllSubPlots().ToList();
            }
        }

        async System.Threading.Tasks.Task<bool> GetLocalArea()
        {
            StatusMessage = "Getting Local Area for " + _cacheInProgressDevelopment.Name;

            try
            {
                await _localAreaService.Get(_cacheInProgressDevelopment);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get Local Area service. \n " + e.Message;
                return false;
            }

            return true;
        }

        async System.Threading.Tasks.Task<bool> GetSitePlan3D()
        {
            StatusMessage = "Getting 3D Site Plan for " + _cacheInProgressDevelopment.Name;
            try
            {
                _sitePlans3D = await _sitePlan3dService.Get(_cacheInProgressDevelopment);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get Site Plan 3D service. \n " + e.Message;
                return false;
            }
            return true;
        }

        async System.Threading.Tasks.Task<bool> GetPlotListingSettings()
        {
            StatusMessage = "Getting Plot Listing Settings for " + _cacheInProgressDevelopment.Name;
            try
            {
                await _plotListingSettingsService.Get(_cacheInProgressDevelopment);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get Plot Listing Settings service. \n " + e.Message;
                return false;
            }
            return true;
        }

        async System.Threading.Tasks.Task<bool> GetGdprInfo()
        {
            StatusMessage = "Getting GDPR Info for " + _cacheInProgressDevelopment.Name;
            try
            {
                await _gdprInfoService.Get(_cacheInProgressDevelopment);
            }
            catch (Exception e)
            {
                StatusMessage = "There's a problem with Get GDPR Info service. \n " + e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears what a previous development's pass may have filled, then queues assets and
        /// downloads them; CachePlotSpecificAssets refills _plotTypes and CachePlotContainerAssets
        /// rebuilds _plotContainers, which is why both are cleared here.
        /// </summary>
        async System.Threading.Tasks.Task<bool> CacheAssets()
        {
            _downloadQueue.Clear();
            _navigationItemAssets.Clear();
            _plotTypes.Clear();
            _plotContainers.Clear();
            CacheThemeAssets();
            CacheNavigationItemAssets();
            CacheGalleryAssets();
            CachePlotSpecificAssets();
            CachePlotContainerAssets();
            CacheSitePlan3DAssets();
            return await DownloadCachedAssets();
        }

        /// <summary>
        /// Always queues the menu logo and background image, plus two tablet assets in tablet mode
        /// or three wall assets otherwise, so four or five items. Example: development id 42 gives
        /// &lt;persistent data path&gt;/42/TemplateAssets.
        /// </summary>
        private void CacheThemeAssets()
        {
            var themeFolder = $"{_localFolder}/{_cacheInProgressDevelopment.Id}/TemplateAssets";
            if (!Directory.Exists(themeFolder))
                Directory.CreateDirectory(themeFolder);
            _downloadQueue.Add(new DownloadItem(_theme.MenuTheme.MenuLogo, themeFolder));
            _downloadQueue.Add(new DownloadItem(_theme.themeAssets.BackgroundImage, themeFolder));

            if (_settingsService.AppSettings.IsTabletModeEnabled)
            {
                _downloadQueue.Add(new DownloadItem(_theme.themeAssets.TabletLogo, themeFolder));
                _downloadQueue.Add(new DownloadItem(_theme.themeAssets.TabletIdleVideo, themeFolder));
            }
            else
            {
                _downloadQueue.Add(new DownloadItem(_theme.themeAssets.WallLogo, themeFolder));
                _downloadQueue.Add(new DownloadItem(_theme.themeAssets.WallBackgroundVideo, themeFolder));
                _downloadQueue.Add(new DownloadItem(_theme.themeAssets.WallIdleVideo, themeFolder));
            }
        }

        private void CacheNavigationItemAssets()
        {
            var menuAssetsFolder = $"{_localFolder}/{_cacheInProgressDevelopment.Id}/MenuAssets";
            if (!Directory.Exists(menuAssetsFolder))
                Directory.CreateDirectory(menuAssetsFolder);

            FindNavigationItemAssets(_rootNavigationItem);
            foreach (var asset in _navigationItemAssets)
            {
                _downloadQueue.Add(new DownloadItem(asset, menuAssetsFolder));
            }
        }

        /// <summary>
        /// Gallery assets share the MenuAssets folder with navigation assets; galleries whose
        /// Assets list is null or empty are skipped by the property pattern.
        /// </summary>
        private void CacheGalleryAssets()
        {
            var menuAssetsFolder = $"{_localFolder}/{_cacheInProgressDevelopment.Id}/MenuAssets";
            if (!Directory.Exists(menuAssetsFolder))
                Directory.CreateDirectory(menuAssetsFolder);

            foreach (var gallery in _galleries)
            {
                if (gallery.Assets is not {Count: > 0}) continue;
                foreach (var asset in gallery.Assets)
                {
                    _downloadQueue.Add(new DownloadItem(asset.Asset, menuAssetsFolder));
                }
            }
        }

        /// <summary>
        /// A depth-first walk over sub-nodes only, so the node passed in is never itself checked.
        /// Asset items with a null Asset are skipped, and recursion stops at nodes whose SubNodes
        /// is null or empty.
        /// </summary>
        private void FindNavigationItemAssets(NavigationItem node)
        {
            foreach (var subNode in node.SubNodes)
            {
                if (subNode.Type == NavigationItemType.Asset && subNode.Asset != null)
                    _navigationItemAssets.Add(subNode.Asset);
                if (subNode.SubNodes is {Count: > 0})
                    FindNavigationItemAssets(subNode);
            }
        }

        /// <summary>
        /// For each plot it fills the status name, records the type once and queues the plot's
        /// specific and reference assets. It then queues the per-type assets, including the print
        /// PDF when HasPrintAsset is set. The type test uses List.Contains, so it relies on
        /// PlotType's equality.
        /// </summary>
        private void CachePlotSpecificAssets()
        {
            var plotSpecificAssetFolder = $"{_localFolder}/{_cacheInProgressDevelopment.Id}/PlotAssets";
            if (!Directory.Exists(plotSpecificAssetFolder))
                Directory.CreateDirectory(plotSpecificAssetFolder);

            foreach (var plot in _plots)
            {
                FillPlotStatusName(plot);

                if (!_plotTypes.Contains(plot.Type))
                    _plotTypes.Add(plot.Type);

                foreach (var asset in plot.PlotSpecificAssets)
                {
                    _downloadQueue.Add(new DownloadItem(asset.Asset, plotSpecificAssetFolder));
                }

                foreach (var asset in plot.PlotReferenceAssets)
                {
                    _downloadQueue.Add(new DownloadItem(asset.Asset, plotSpecificAssetFolder));
                }
            }

            foreach (var plotType in _plotTypes)
            {
                if (plotType.HasPrintAsset)
                {
                    _downloadQueue.Add(new DownloadItem(plotType.PrintPdfAsset, plotSpecificAssetFolder));
                }
                foreach (var asset in plotType.Assets)
                {
                    _downloadQueue.Add(new DownloadItem(asset.Asset, plotSpecificAssetFolder));
                }
            }
        }

        /// <summary>
        /// Takes the name of the theme status whose Id equals the plot's Status; when nothing
        /// matches, StatusName becomes null.
        /// </summary>
        private void FillPlotStatusName(Plot plot)
        {
            plot.StatusName = _theme
                .AvailabilityStatusThemeList
                .FirstOrDefault(status => status.Id == plot.Status)?.Name;
        }

        /// <summary>
        /// For each container it queues the email PDF when HasPdf is set, the CGI asset always, and
        /// the interactive asset when present.
        /// </summary>
        private void CachePlotContainerAssets()
        {
            var plotContainerFolder = $"{_localFolder}/{_cacheInProgressDevelopment.Id}/PlotContainerAssets";
            if (!Directory.Exists(plotContainerFolder))
                Directory.CreateDirectory(plotContainerFolder);

            foreach (var rootPlotContainer in _rootPlotContainers)
            {
                FindAllPlotContainers(rootPlotContainer);
            }

            foreach (var plotContainer in _plotContainers)
            {
                if (plotContainer.HasPdf)
                {
                    _downloadQueue.Add(new DownloadItem(plotContainer.EmailPdf, plotContainerFolder));
                }

                _downloadQueue.Add(new DownloadItem(plotContainer.CGIAsset.Asset, plotContainerFolder));
                if (plotContainer.InteractiveAsset != null)
                    _downloadQueue.Add(new DownloadItem(plotContainer.InteractiveAsset.Asset, plotContainerFolder));
            }
        }

        /// <summary>
        /// Adds the given container and walks its SubPlotContainers recursively into
        /// _plotContainers.
        /// </summary>
        private void FindAllPlotContainers(PlotContainer rootPlotContainer)
        {
            _plotContainers.Add(rootPlotContainer);
            foreach (var plotContainer in rootPlotContainer.SubPlotContainers)
            {
                _plotContainers.Add(plotContainer);
                if (plotContainer.SubPlotContainers is {Count: > 0})
                    FindAllPlotContainers(plotContainer);
            }
        }

        private void CacheSitePlan3DAssets()
        {
            var sitePlan3DFolder = $"{_localFolder}/{_cacheInProgressDevelopment.Id}/Siteplan3D";
            if (!Directory.Exists(sitePlan3DFolder))
                Directory.CreateDirectory(sitePlan3DFolder);
            foreach (var sitePlan in _sitePlans3D)
            {
                _downloadQueue.Add(new DownloadItem(sitePlan.Asset, sitePlan3DFolder));
            }
        }

        /// <summary>
        /// Downloads the filtered queue, reporting progress to OnDownloadStatusUpdate and
        /// cancelling through the shared token; a failed download returns false before
        /// FillInCachedUrls runs on the full, unfiltered queue.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> DownloadCachedAssets()
        {
            var items = DownloadHelper.FilterDownloadQueue(_downloadQueue);

            // Progress<T> calls its handler through the synchronization context captured here, so
            // the property updates run on that context.
            var downloadProgress = new Progress<DownloadStatus>(OnDownloadStatusUpdate);
            var download = await _downloadManager.TryDownload(
                items,
                downloadProgress,
                3,
                10,
                _cancellationTokenSource.Token
            );

            if (!download) return false;

            DownloadHelper.FillInCachedUrls(_downloadQueue);

            return true;
        }

        /// <summary>
        /// Prefers the texts carried in the status and otherwise builds them from the numbers.
        /// percent is a fraction, because the P1 format multiplies by 100: 0.4567 shows as 45.7
        /// with a culture-placed percent sign, and DownloadProgress receives 0.4567.
        /// </summary>
        void OnDownloadStatusUpdate(DownloadStatus status)
        {
            var (topMessageText, bottomMessageText, percent, bytes, totalBytes) = status;

            if (!string.IsNullOrEmpty(topMessageText))
            {
                StatusMessage = topMessageText;
            }
            else
            {
                StatusMessage = "Downloading Assets <alpha=#AA>" + percent.ToString("P1").MonospaceNumbers();
            }

            if (!string.IsNullOrEmpty(bottomMessageText))
            {
                StatusDescription = bottomMessageText;
            }
            else
            {
                StatusDescription = $"Downloaded {bytes.BytesToString().MonospaceNumbers()}" +
                                    $" of {totalBytes.BytesToString().MonospaceNumbers()}";
            }

            DownloadProgress = percent;
        }

        /// <summary>
        /// The flag stops CallServices at its next check, and the cancelled token stops the startup
        /// delay and the download.
        /// </summary>
        public override void Destroy()
        {
            _isCancelled = true;
            _cancellationTokenSource.Cancel();
            base.Destroy();
        }
    }
}
