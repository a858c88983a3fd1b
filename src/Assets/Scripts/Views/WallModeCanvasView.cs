/*
 * Runs the wall-mode canvas. It loads the theme background and preloads the idle video, then
 * builds the navigation menu once the view model has initialised. Each menu item that is opened
 * creates a container window of a matching kind: gallery, availability, image, video, web or plot
 * detail. Each window gets its own view model from the ServiceLocator and is tracked in
 * Containers. Windows can open further windows: gallery items and plot media open image or video
 * windows, and availability rows open plot details. Closing a window detaches its handlers,
 * destroys its view model and removes it from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using RenderHeads.Media.AVProVideo;
using BraviLor.Scripts.Core;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.Utilities.LeanTouchHelpers;
using BraviLor.Scripts.ViewModels;
using BraviLor.Scripts.Views.Navigation;
using UnityEngine;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    public class WallModeCanvasView : View<WallModeCanvasViewModel>
    {
        [SerializeField] private RawImage backgroundImage;
        [SerializeField] private MediaPlayer backgroundVideoPlayer;
        [SerializeField] private MediaPlayer idleVideoPlayer;
        [SerializeField] private RectTransform navigationParent;
        [SerializeField] private GameObject navigationMenuPrefab;
        [SerializeField] private RectTransform containersParent;

        [SerializeField] private GameObject imageContainerPrefab;
        [SerializeField] private GameObject galleryContainerPrefab;
        [SerializeField] private GameObject webViewContainerPrefab;
        [SerializeField] private GameObject pdfContainerPrefab;
        [SerializeField] private GameObject videoContainerPrefab;
        [SerializeField] private GameObject availabilityContainerPrefab;
        [SerializeField] private GameObject plotDetailContainerPrefab;

        /// <summary>
        /// Every container window currently open. RemoveContainer is the only place entries are
        /// removed.
        /// </summary>
        protected readonly List<ContainerView> Containers = new();
        private INavigationMenu _navigationMenu;

        protected UITouchManager TouchManager;

        protected virtual void Awake()
        {
            // The touch manager is created before Init, so it already exists when the async
            // start-up begins.
            TouchManager = new UITouchManager();
            Init();
        }

        protected override async void Init(WallModeCanvasViewModel viewModel = null)
        {
            base.Init(viewModel);
            // The menu is built only after the view model finishes initialising, because it reads
            // Theme and RootNavigationItem from it.
            await ViewModel.Init();

            InstantiateMenu();
        }

        public async Task LoadTheme()
        {
            ThemeAssets assets = ViewModel.Theme.themeAssets;
            var backgroundImageUrl = assets.BackgroundImage.CachedUrl;
            var backgroundVideoUrl = assets.WallBackgroundVideo.CachedUrl;
            var idleVideoUrl = assets.WallIdleVideo.CachedUrl;

            // A background video takes priority. The background image is used only when there is
            // no playable video URL.
            if (!string.IsNullOrEmpty(backgroundVideoUrl) && backgroundVideoUrl.IsMovie())
            {
                backgroundVideoPlayer.gameObject.SetActive(true);

                backgroundVideoPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, backgroundVideoUrl);
                // Yields each frame until the video is actually playing and not seeking, so
                // LoadTheme does not finish while the background is still blank.
                while (!backgroundVideoPlayer.Control.IsPlaying() || backgroundVideoPlayer.Control.IsSeeking())
                {
                    await UniTask.Yield();
                }
            }
            else if (!string.IsNullOrEmpty(backgroundImageUrl) && backgroundImageUrl.IsImage())
            {
                // The 0x0 texture is a placeholder. LoadImage resizes it to the decoded image.
                Texture2D backgroundTexture = new Texture2D(0, 0);
                // CachedUrl is read here as a local file path, not fetched as a URL.
                var bytes = await System.IO.File.ReadAllBytesAsync(assets.BackgroundImage.CachedUrl);
                backgroundTexture.LoadImage(bytes);
                backgroundImage.texture = backgroundTexture;

                backgroundImage.enabled = true;
            }

            if (!string.IsNullOrEmpty(idleVideoUrl) && idleVideoUrl.IsMovie())
            {
                idleVideoPlayer.gameObject.SetActive(true);

                idleVideoPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, idleVideoUrl);
                // Preloads the idle video. It opens the file, waits until it can play, then hides
                // the player again, leaving it ready for later use.
                while (!idleVideoPlayer.Control.CanPlay())
                {
                    await UniTask.Yield();
                }

                idleVideoPlayer.gameObject.SetActive(false);
            }
        }

        private void InstantiateMenu()
        {
            _navigationMenu = Instantiate(navigationMenuPrefab, navigationParent.transform)
                .GetComponentInChildren<INavigationMenu>();

            // The handler is subscribed before SetData, so it is in place before the menu is given
            // its items.
            _navigationMenu.ItemOpened += OnItemOpen;

            _navigationMenu.SetTheme(ViewModel.Theme.MenuTheme);
            _navigationMenu.SetData(ViewModel.RootNavigationItem);
        }

        private void OnItemOpen(NavigationItem navigationItem)
        {
            // Item types not listed here open nothing. An Asset item that is neither an image nor
            // a movie also opens nothing.
            switch (navigationItem.Type)
            {
                case NavigationItemType.Gallery:
                    InstantiateGalleryContainer(navigationItem);
                    break;
                case NavigationItemType.Availability:
                    InstantiateAvailabilityContainer(navigationItem);
                    break;
                case NavigationItemType.Asset:
                {
                    if (navigationItem.Asset.CachedUrl.IsImage())
                    {
                        InstantiateImageContainer(navigationItem.Asset);
                    }
                    else if (navigationItem.Asset.CachedUrl.IsMovie())
                    {
                        InstantiateVideoContainer(navigationItem.Asset);
                    }

                    break;
                }
                case NavigationItemType.WebAsset:
                    InstantiateWebViewContainer(navigationItem);
                    break;
            }
        }

        private async void InstantiateAvailabilityContainer(NavigationItem navigationItem)
        {
            var containerGameObject = Instantiate(availabilityContainerPrefab, containersParent.transform);
            var view = containerGameObject.GetComponent<AvailabilityContainerView>();
            var viewModel = ServiceLocator.Instance.AvailabilityContainerViewModel;
            // The view model must finish initialising before the view binds to it. The container
            // joins Containers only after this await, so ClearContainers called during the wait
            // does not see it.
            await viewModel.Init();

            view.Init(viewModel);
            view.OpenPlotDetail += InstantiatePlotDetailContainer;
            view.OnClose += OnContainerClose;

            Containers.Add(view);
        }

        private void InstantiateGalleryContainer(NavigationItem navigationItem, Vector2 position = default)
        {
            var gallery = ViewModel.Galleries.FirstOrDefault(g => g.Id == navigationItem.MappedItemId);
            // An item whose MappedItemId matches no gallery opens nothing.
            if (gallery == null) return;

            var containerGameObject = Instantiate(galleryContainerPrefab, containersParent.transform);
            var view = containerGameObject.GetComponent<GalleryContainerView>();
            var viewModel = ServiceLocator.Instance.GalleryContainerViewModel;

            viewModel.GalleryTitle = navigationItem.Name;
            viewModel.NavigationItems = gallery.Assets.ToList();

            view.Init(viewModel);

            // Default gallery size. The random position keeps the whole window on screen. On a
            // 1920x1080 screen, x falls between 300 and 1620 and y between 200 and 880.
            var initSize = new Vector2(600, 400);
            // A position of (0,0) is treated the same as no position, so it is replaced by a
            // random one.
            if (position == default)
            {
                var bottomRight = VectorUtility.ScreenSize - initSize * 0.5f;
                position = VectorUtility.Random(Vector2.zero + initSize * 0.5f, bottomRight);
            }

            view.OpenContainer(initSize, position).Forget();
            view.OpenGalleryItem += OnGalleryItemSelected;
            view.OnClose += OnContainerClose;

            Containers.Add(view);
        }

        private void OnGalleryItemSelected(CachedAsset asset)
        {
            if (asset.CachedUrl.IsImage())
                InstantiateImageContainer(asset);
            else if (asset.CachedUrl.IsMovie())
                InstantiateVideoContainer(asset);
        }

        private void InstantiateWebViewContainer(NavigationItem navigationItem)
        {
            var containerGameObject = Instantiate(webViewContainerPrefab, containersParent.transform);
            var view = containerGameObject.GetComponent<WebContainerView>();
            var viewModel = ServiceLocator.Instance.WebContainerViewModel;
            // Web containers load the remote DownloadUrl rather than the cached file.
            viewModel.TargetUrl = navigationItem.Asset.DownloadUrl;

            view.Init(viewModel);
            view.OnClose += OnContainerClose;

            Containers.Add(view);
        }

        private void InstantiateImageContainer(CachedAsset asset)
        {
            var containerGameObject = Instantiate(imageContainerPrefab, containersParent.transform);
            var view = containerGameObject.GetComponent<ImageContainerView>();
            var viewModel = ServiceLocator.Instance.ImageContainerViewModel;
            viewModel.ImageAsset = asset;

            view.Init(viewModel);
            view.OnClose += OnContainerClose;

            Containers.Add(view);
        }

        private void InstantiateVideoContainer(CachedAsset asset, Vector2 position = default)
        {
            var containerGameObject = Instantiate(videoContainerPrefab, containersParent.transform);
            var view = containerGameObject.GetComponent<VideoContainerView>();
            var viewModel = ServiceLocator.Instance.VideoContainerViewModel;
            // A null asset leaves VideoUrl null instead of throwing here.
            viewModel.VideoUrl = asset?.CachedUrl;
            // Unlike galleries, a random video position can fall anywhere on screen, so the window
            // may extend past an edge.
            view.Position = position == default ? VectorUtility.Random(Vector2.zero, VectorUtility.ScreenSize) : position;

            view.Init(viewModel);
            view.OnClose += OnContainerClose;

            Containers.Add(view);
        }

        private void InstantiatePlotDetailContainer(Plot plot)
        {
            var containerGameObject = Instantiate(plotDetailContainerPrefab, containersParent.transform);
            var view = containerGameObject.GetComponent<PlotDetailContainerView>();
            var viewModel = ServiceLocator.Instance.PlotDetailContainerViewModel;
            viewModel.Plot = plot;
            view.Position = VectorUtility.Random(Vector2.zero, VectorUtility.ScreenSize);

            view.Init(viewModel);

            // Opens at the view's own Size, not at a size chosen here.
            view.OpenContainer(view.Size, view.Position).Forget();
            view.OpenMedia += OpenPlotDetailMedia;
            view.OnClose += OnContainerClose;

            Containers.Add(view);
        }

        private void OpenPlotDetailMedia(CachedAsset asset)
        {
            // Movie is checked before image, the reverse of the other media handlers. It only
            // matters when a URL passes both checks.
            if (asset.CachedUrl.IsMovie())
            {
                InstantiateVideoContainer(asset);
            }
            else if (asset.CachedUrl.IsImage())
            {
                InstantiateImageContainer(asset);
            }
        }

        private void OnContainerClose(ContainerView view)
        {
            // Only the extra event each container type exposes is detached here. OnClose itself is
            // removed in RemoveContainer.
            switch (view)
            {
                case GalleryContainerView galleryContainerView:
                    galleryContainerView.OpenGalleryItem -= OnGalleryItemSelected;
                    break;
                case AvailabilityContainerView availabilityContainerView:
                    availabilityContainerView.OpenPlotDetail -= InstantiatePlotDetailContainer;
                    break;
                case PlotDetailContainerView plotDetailContainerView:
                    plotDetailContainerView.OpenMedia -= OpenPlotDetailMedia;
                    break;
            }

            RemoveContainer(view);
        }

        public virtual void ClearContainers()
        {
            // Copies the list first, because RemoveContainer removes from Containers, and changing
            // a List during foreach would throw.
            var containers = new ContainerView[Containers.Count];
            Containers.CopyTo(containers);

            foreach (var container in containers)
            {
                RemoveContainer(container);
            }
        }

        public virtual void RemoveContainer(ContainerView view)
        {
            // The close animation is started and not awaited. The handler, the view model and the
            // list entry are all cleared at once.
            view.CloseContainer().Forget();
            view.OnClose -= OnContainerClose;
            view.ViewModel.Destroy();
            Containers.Remove(view);
        }
    }
}
