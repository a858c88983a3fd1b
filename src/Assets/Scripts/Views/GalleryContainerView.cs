using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using Lean.Touch;
using Peppermint.DataBinding;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.ViewModels;
using BraviLor.Scripts.Views.Container.Gallery;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BraviLor.Scripts.Views
{
    /// <summary>
    /// Window that shows navigation items as pages of thumbnails in a scroller. Each scroller cell
    /// is one page holding up to GridCapacity thumbnails.
    /// </summary>
    public class GalleryContainerView : ContainerView, IEnhancedScrollerDelegate
    {
        public Action<CachedAsset> OpenGalleryItem;
        
        private const int GridColumns = 3;
        private const int GridRows = 2;
        /// <summary>
        /// Thumbnails per page. GetNumberOfCells and GetCellView both page by this value.
        /// </summary>
        private const int GridCapacity = GridColumns * GridRows;
        
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private TMP_Text galleryTitleText;
        [SerializeField]
        private EnhancedScroller enhancedScroller;
        [SerializeField]
        private GalleryPage pagePrefab;

        public string GalleryTitle
        {
            get => galleryTitleText.text;
            set => galleryTitleText.text = value;
        }

        private readonly List<GalleryThumbnailViewModel> _thumbnailViewModels = new List<GalleryThumbnailViewModel>();
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        
        [SerializeField]
        private List<NavigationItem> navigationItems = new List<NavigationItem>();

        public List<NavigationItem> NavigationItems
        {
            get => navigationItems;
            set
            {
                // Sorting happens on assignment, so thumbnails follow Order whatever order the
                // incoming list has. The getter returns the stored list itself.
                navigationItems = value.OrderBy(item => item.Order).ToList();
            }
        }

        /// <summary>
        /// View models must exist before texture loading starts, because loading walks
        /// _thumbnailViewModels. CreateThumbnails appends without clearing, so each call adds
        /// another set.
        /// </summary>
        public void Init(GalleryContainerViewModel viewModel = null)
        {
            base.Init(viewModel);
            CreateThumbnails();
            LoadThumbnailTextures(_cancellationTokenSource.Token).Forget();
            enhancedScroller.Delegate = this;
        }

        private void CreateThumbnails()
        {
            // Create the thumbnail view models
            foreach (NavigationItem navigationItem in NavigationItems)
            {
                GalleryThumbnailViewModel thumbnailViewModel = new GalleryThumbnailViewModel(
                    navigationItem.Asset,
                    null, navigationItem.Name);
                
                _thumbnailViewModels.Add(thumbnailViewModel);
            }
        }
        
        private async UniTask LoadThumbnailTextures(CancellationToken cancellationToken)
        {
            // Load associated thumbnail textures
            foreach (GalleryThumbnailViewModel thumbnailViewModel in _thumbnailViewModels)
            {
                CachedAsset asset = thumbnailViewModel.CachedAsset;
                // Prefer to load the thumbnail (smaller dimensions) over the full image
                string url = !string.IsNullOrEmpty(asset.ThumbnailUrl) ? asset.ThumbnailUrl : asset.CachedUrl;
                
                // If the url is not an image, continue to the next one
                if (!url.IsImage())
                    continue;
                
                Texture2D texture = await FileUtility.LoadTexture(url, cancellationToken);

                // Once cancelled, this texture would never be assigned to a view model, and
                // OnDestroy would not free it. So it is destroyed here instead.
                if (cancellationToken.IsCancellationRequested)
                {
                    Destroy(texture);
                    break;
                }
                
                thumbnailViewModel.Texture2D = texture;
            }
        }

        protected override void AddBindings()
        {
            base.AddBindings();
            
            Bindings.Add(new Binding(nameof(GalleryTitle), this, nameof(GalleryTitle)));
            Bindings.Add(new Binding(nameof(NavigationItems), this, nameof(NavigationItems)));
        }

        protected override void OnSizeChange(Vector2 size)
        {
            // As the width and height are fixed, we can only resize based on the container's height relative to its default size
            float relativeUnit = size.y / content.sizeDelta.y;
            content.localScale = new Vector3(relativeUnit, relativeUnit, 1);
        }

        #region Scrolling

        public override void OnGestureActive(List<LeanFinger> gestureFingers)
        {
            // Call base to de-pinch and rotate the window
            base.OnGestureActive(gestureFingers);
            // Make sure the scroll doesn't move, as the enhanced scroller has no way to track the amount of fingers on
            // the screen to not scroll on a two finger gesture.
            enhancedScroller.ScrollRect.OnEndDrag(new PointerEventData(EventSystem.current));
        }
        
        private void OnThumbnailSelected(CachedAsset asset)
        {
            if (IsFullscreen) ToggleFullscreen();
            BringToFront();
            OpenGalleryItem?.Invoke(asset);
        }

        #endregion

        #region Scroller Delegate

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // 7 items give ceil(7 / 6) = 2 pages, and 0 items give 0. This counts NavigationItems
            // while pages read _thumbnailViewModels, so the two must stay the same length.
            return Mathf.CeilToInt((float)NavigationItems.Count / GridCapacity);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every page has the same fixed height.
            return 558;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            GalleryPage galleryPage = scroller.GetCellView(pagePrefab) as GalleryPage;
            List<GalleryThumbnailViewModel> viewModels = new List<GalleryThumbnailViewModel>();
            
            // Get the thumbnails that the gallery page will use
            // From the given index, before or equal to the grid capacity, try to find a thumbnail view model
            int start = dataIndex * GridCapacity;
            
            for (int i = start; i < start + GridCapacity; i++)
            {
                // If there is no view model at the index, break
                if (i >= _thumbnailViewModels.Count) break;
                // Else add it
                GalleryThumbnailViewModel viewModel = _thumbnailViewModels[i];
                viewModels.Add(viewModel);
            }

            // Cell views are recycled, so the handler is only assigned the first time a page is
            // used.
            galleryPage.OnThumbnailSelect ??= OnThumbnailSelected;
            galleryPage.SetData(viewModels);
            
            return galleryPage;
        }

        #endregion
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops any pending thumbnail loads before the token source is disposed.
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();

            // Destroy all textures used by thumbnails
            foreach (GalleryThumbnailViewModel thumbnailViewModel in _thumbnailViewModels)
            {
                // Textures loaded for thumbnails belong to this view and are freed with it.
                if (thumbnailViewModel.Texture2D != null) Destroy(thumbnailViewModel.Texture2D);
            }
        }
    }
}
