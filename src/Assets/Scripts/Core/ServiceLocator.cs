/*
 * Holds one lazily created ServiceLocator whose private constructor registers interfaces and
 * concrete types with the IoC container. Its properties then hand out a fixed set of view models
 * and services by resolving them from that container. Because registration runs inside the
 * constructor, anything resolved through these properties comes only after Instance has been read
 * once. Most entries go through RegisterSingleton, while the container view models and canvas view
 * models are registered with asSingleton set to false.
 */
using BraviLor.Scripts.Services;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.Utilities.Download;
using BraviLor.Scripts.ViewModels;

namespace BraviLor.Scripts.Core
{
    public class ServiceLocator
    {
        private static ServiceLocator _instance;

        /// <summary>
        /// The first read builds the instance and so runs every registration below. Later reads
        /// return that same object without registering again.
        /// </summary>
        public static ServiceLocator Instance => _instance ?? (_instance = new ServiceLocator());

        /// <summary>
        /// Each property is expression-bodied, so every read calls IoC.Resolve again and nothing is
        /// cached here. Any sharing between reads comes only from how the type was registered.
        /// </summary>
        public ImageContainerViewModel ImageContainerViewModel => IoC.Resolve<ImageContainerViewModel>();
        public VideoContainerViewModel VideoContainerViewModel => IoC.Resolve<VideoContainerViewModel>();
        public GalleryContainerViewModel GalleryContainerViewModel => IoC.Resolve<GalleryContainerViewModel>();
        public AvailabilityContainerViewModel AvailabilityContainerViewModel => IoC.Resolve<AvailabilityContainerViewModel>();
        public PlotDetailContainerViewModel PlotDetailContainerViewModel => IoC.Resolve<PlotDetailContainerViewModel>();
        public WebContainerViewModel WebContainerViewModel => IoC.Resolve<WebContainerViewModel>();
        public ApplicationViewModel ApplicationViewModel => IoC.Resolve<ApplicationViewModel>();
        public IGetGalleriesService GetGalleriesService => IoC.Resolve<IGetGalleriesService>();
        public IGetPlotsService GetPlotsService => IoC.Resolve<IGetPlotsService>();
        public IGetPlotListingSettingsService GetPlotListingSettingsService => IoC.Resolve<IGetPlotListingSettingsService>();
        public IGetThemeService GetThemeService => IoC.Resolve<IGetThemeService>();

        /// <summary>
        /// Private, so the only way to build a locator is the Instance getter, which ties all
        /// registration to that first read.
        /// </summary>
        private ServiceLocator()
        {
            #region Register Singletons

            // Infrastructure types come first: file access, the API client and the download
            // manager.
            IoC.RegisterSingleton<IFileUtility, FileUtility>();

            IoC.RegisterSingleton<IApiClient, ApiClient>();
            IoC.RegisterSingleton<IDownloadManager, DownloadManager>();

            // ApplicationViewModel, SettingsService and FilterViewModel are registered as
            // singletons, unlike the container view models below.
            IoC.RegisterSingleton<ApplicationViewModel, ApplicationViewModel>();


            IoC.RegisterSingleton<SettingsService, SettingsService>();
            IoC.RegisterSingleton<FilterViewModel, FilterViewModel>();
            #endregion


            #region Register Transients

            
            // These view models are registered with asSingleton set to false, so the container is
            // not told to share one instance between resolves.
            IoC.Register<CacheCanvasViewModel>(asSingleton: false);
            IoC.Register<WallModeCanvasViewModel>(asSingleton: false);

            IoC.Register<ImageContainerViewModel>(asSingleton: false);
            IoC.Register<GalleryContainerViewModel>(asSingleton: false);
            IoC.Register<VideoContainerViewModel>(asSingleton: false);
            IoC.Register<AvailabilityContainerViewModel>(asSingleton: false);
            IoC.Register<PlotDetailContainerViewModel>(asSingleton: false);
            IoC.Register<WebContainerViewModel>(asSingleton: false);



            // Services
            IoC.RegisterSingleton<IGetMenuItemsService, GetMenuItemsService>();
            // Despite sitting in the transients region, every service here goes through
            // RegisterSingleton.
            IoC.RegisterSingleton<IGetPlotListingSettingsService, GetPlotListingSettingsService>();
            IoC.RegisterSingleton<IGetGalleriesService, GetGalleriesService>();
            IoC.RegisterSingleton<IGetThemeService, GetThemeService>();
            IoC.RegisterSingleton<IGetPlotsService, GetPlotsService>();
            IoC.RegisterSingleton<IGetLocalAreaService, GetLocalAreaService>();
            IoC.RegisterSingleton<IGetRootPlotContainersService, GetRootPlotContainersService>();
            IoC.RegisterSingleton<ISendEmailService, SendEmailService>();
            IoC.RegisterSingleton<IGetSitePlan3dService, GetSitePlan3dService>();
            IoC.RegisterSingleton<IGdprInfoService, GetGdprInfoService>();
            IoC.RegisterSingleton<IFavouritesService, FavouritesService>();
            IoC.RegisterSingleton<ICustomerService, CustomersService>();
            IoC.RegisterSingleton<IGetRootDevelopmentInfoService, GetStartupInformationService>();
            IoC.RegisterSingleton<IGetDevelopmentSettingsService, GetDevelopmentSettingsService>();

            
            #endregion
        }
    }
}
