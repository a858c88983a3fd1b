/*
 * Presents one plot's price, title, disclaimer, dimension table and two media galleries inside a
 * movable container. Binding assigns Plot, which builds the dimension rows once and refreshes the
 * texts. Init registers the toolbar buttons and sorts the plot's assets by Order. With more than
 * one asset, the first goes to the image gallery and the rest go to a floor plan gallery that
 * starts hidden. Toolbar releases fade the dimensions panel, swap the galleries or request a
 * favourite. Gesture callbacks stop gallery and list drags while the whole container is being
 * moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Lean.Touch;
using Peppermint.DataBinding;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Utilities;
using LeanTouchHelpers = BraviLor.Scripts.Utilities.LeanTouchHelpers;
using BraviLor.Scripts.ViewModels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    public class PlotDetailContainerView : ContainerView
    {
        [SerializeField] private RectTransform contentContainer;
        
        [SerializeField] private TMP_Text price;
        [SerializeField] private TMP_Text helpToBuyPrice;
        [SerializeField] private TMP_Text title;
        [SerializeField] private TMP_Text subtitle;
        [SerializeField] private TMP_Text disclaimer;

        [SerializeField] private CanvasGroup leftPanel;
        [SerializeField] private RectTransform dimensionsContainer;
        [SerializeField] private ScrollRect dimensionsScrollRect;
        [SerializeField] private PlotDetailDimensionRow dimensionRowPrefab;
        [SerializeField] private PlotDetailDimensionRow dimensionTotalRowPrefab;

        [SerializeField] private PlotDetailGallery imageGallery;
        [SerializeField] private PlotDetailGallery floorPlanGallery;

        public Action<CachedAsset> OpenMedia;
        
        private readonly List<PlotDetailDimensionRow> _dimensionRows = new();
        private PlotDetailContainerViewModel _viewModel;
        private PlotDetailDimensionRow _totalRow;
        private bool _leftPanelVisible;
        private bool _floorPlansVisible;
        private Tweener _leftPanelTween;

        private Plot _plot;
        public Plot Plot
        {
            get => _plot;
            set
            {
                _plot = value;
                // Rows are created only on the first assignment, and later plots reuse them. The
                // row count is fixed by the first plot. _viewModel must already be set, because
                // each row subscribes to one of its methods.
                if ((_dimensionRows == null || _dimensionRows.Count == 0) && _totalRow == null) InstantiateDimensionTexts();
                SetTexts();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            leftPanel.alpha = 0;

            imageGallery.OnGalleryItemSelected += OnGalleryItemSelected;
            floorPlanGallery.OnGalleryItemSelected += OnGalleryItemSelected;
        }

        public void Init(PlotDetailContainerViewModel viewModel = null)
        {
            _viewModel = viewModel;

            // These buttons are added before base.Init, so they are already in the list when the
            // base initialisation runs.
            ButtonTypes.Add(ContainerToolbar.ButtonType.Dimensions);
            ButtonTypes.Add(ContainerToolbar.ButtonType.Mail);
            ButtonTypes.Add(ContainerToolbar.ButtonType.Favourite);
            ButtonTypes.Add(ContainerToolbar.ButtonType.FloorPlan);
            
            base.Init(viewModel);

            // The type's assets, the plot-specific assets and the reference assets are joined and
            // then sorted once more by Order. OrderBy is stable, so equal orders keep that source
            // order. For example, orders 2, 0 and 1 end as 0, 1, 2, and the asset with order 0
            // becomes the single image.
            var assets = new List<PlotAsset>(_plot.Type.Assets.OrderBy(asset => asset.Order));
            assets.AddRange(_plot.PlotSpecificAssets.OrderBy(asset => asset.Order));
            assets.AddRange(_plot.PlotReferenceAssets.OrderBy(asset => asset.Order));
            assets = assets.OrderBy(asset => asset.Order).ToList();
            // The else branch gets zero or one asset. These all go to the floor plan gallery,
            // which stays visible, and the FloorPlan button is hidden because there is nothing to
            // switch to.
            if (assets.Count > 1)
            {
                var mediaAsset = assets.GetRange(0, 1);
                var floorPlanAssets = assets.GetRange(1, assets.Count - 1);
                
                imageGallery.mediaBackgroundColour = ViewModel.Theme.AdditionalThemeProperties.MediaBackground;
                imageGallery.knobColour = ViewModel.Theme.WallModeTheme.Text;
                imageGallery.Setup(mediaAsset);

                floorPlanGallery.mediaBackgroundColour = ViewModel.Theme.AdditionalThemeProperties.MediaBackground;
                floorPlanGallery.knobColour = ViewModel.Theme.WallModeTheme.Text;
                floorPlanGallery.Setup(floorPlanAssets, false);
            }
            else
            {
                floorPlanGallery.mediaBackgroundColour = ViewModel.Theme.AdditionalThemeProperties.MediaBackground;
                floorPlanGallery.knobColour = ViewModel.Theme.WallModeTheme.Text;
                floorPlanGallery.Setup(assets);
                toolbar.SetButtonVisibility(ContainerToolbar.ButtonType.FloorPlan, false);
            }
        }

        private void OnGalleryItemSelected(CachedAsset asset)
        {
            // Fullscreen is left before OpenMedia is raised, so the opened media is not hidden
            // behind this container.
            if (IsFullscreen) ToggleFullscreen();
            OpenMedia?.Invoke(asset);
        }

        public override void OnFingerUpdate(LeanFinger finger, LeanTouchHelpers.ILeanTouchHandler.State fingerState)
        {
            base.OnFingerUpdate(finger, fingerState);
            // Only a press that bubbles up brings the container to the front, and never while it
            // is fullscreen.
            if (finger.BubbleUps && fingerState == LeanTouchHelpers.ILeanTouchHandler.State.Pressed && !IsFullscreen)
                BringToFront();
        }

        public override void OnGestureDown(List<LeanFinger> gestureFingers)
        {
            base.OnGestureDown(gestureFingers);
            // When a container gesture begins, any drag already running in either gallery is
            // ended.
            imageGallery.EndDragging();
            floorPlanGallery.EndDragging();
        }

        public override void OnGestureActive(List<LeanFinger> gestureFingers)
        {
            base.OnGestureActive(gestureFingers);
            // While the container is being moved, the dimension list drag is ended and gallery
            // dragging is switched off so the fingers do not scroll content. OnGestureUp switches
            // dragging back on.
            dimensionsScrollRect.OnEndDrag(new PointerEventData(EventSystem.current));
            imageGallery.draggingEnabled = false;
            floorPlanGallery.draggingEnabled = false;
        }

        public override void OnGestureUp(List<LeanFinger> gestureFingers)
        {
            base.OnGestureUp(gestureFingers);
            imageGallery.draggingEnabled = true;
            floorPlanGallery.draggingEnabled = true;
        }

        protected override void AddBindings()
        {
            base.AddBindings();
            Bindings.Add(new Binding("Plot", this, "Plot"));
            Bindings.Add(new Binding("PlotName", title, "text"));
            Bindings.Add(new Binding("PlotDetail", subtitle, "text"));
        }
        
        protected override void OnSizeChange(Vector2 size)
        {
            //content container does not scale with width due to sliding panel and panels have different resizing rules than others so cant be changed
            var scale = size.y/contentContainer.sizeDelta.y;
            // Both axes use the height ratio. For example, a container 600 high with content 400
            // high gives a uniform scale of 1.5.
            contentContainer.localScale = new(scale, scale, 1);
        }
        
        private void SetTexts()
        {
            SetPriceText();
            disclaimer.SetText(Plot.Type.Disclaimer);
            SetDimensionTexts();
        }

        private void SetPriceText()
        {
            price.SetText(Plot.PriceText);
            // The help to buy line is only switched on when the status text is exactly "Available"
            // and the price is above zero.
            if (Plot.StatusName == "Available" && Plot.HelpedToBuyPrice > 0)
            {
                helpToBuyPrice.gameObject.SetActive(true);
                // N0 writes the price with group separators and no decimals, for example 250000
                // becomes 250,000 under the current culture.
                helpToBuyPrice.SetText($"{Plot.RawCurrency}{Plot.HelpedToBuyPrice:N0} - HELP TO BUY");
            }
        }

        private void InstantiateDimensionTexts()
        {
            // One row is made for each non-total dimension. Odd rows get a clear background, so
            // the backgrounds alternate.
            for (var i = 0; i < Plot.Type.Dimensions.Count(d => !d.IsTotal); i++)
            {
                var row = Instantiate(dimensionRowPrefab, dimensionsContainer).GetComponent<PlotDetailDimensionRow>();
                if (i % 2 != 0) row.background.color = Color.clear;
                row.OnClick += _viewModel.ToggleDimensionsUnit;
                _dimensionRows.Add(row);
            }

            // A total row is only made when the type has a non-blank Area.
            if (!string.IsNullOrWhiteSpace(Plot.Type.Area))
            {
                var row = Instantiate(dimensionTotalRowPrefab, dimensionsContainer).GetComponent<PlotDetailDimensionRow>();
                row.OnClick += _viewModel.ToggleDimensionsUnit;
                _totalRow = row;
            }
        }

        private void SetDimensionTexts()
        {
            // Non-total dimensions are sorted by Order and matched to rows by index. The plot must
            // have at least as many of them as there are rows.
            var dimensions = Plot.Type.Dimensions.Where(d => !d.IsTotal).OrderBy(d => d.Order).ToList();
            for (var i = 0; i < _dimensionRows.Count; i++)
            {
                var dimension = dimensions[i];
                var row = _dimensionRows[i];
                row.key.SetText(dimension.Description);
                row.value.SetText(dimension.SelectedDimension);
            }

            if (_totalRow != null)
            {
                _totalRow.key.SetText("Total Area");
                _totalRow.value.SetText(Plot.Type.Area);
            }
        }

        protected override void OnButtonRelease(ContainerToolbar.ButtonType buttonType)
        {
            base.OnButtonRelease(buttonType);

            if (buttonType == ContainerToolbar.ButtonType.Dimensions)
            {
                ToggleLeftPanel();
                return;
            }

            if (buttonType == ContainerToolbar.ButtonType.FloorPlan)
            {
                ToggleGalleries();
                return;
            }
            
            if (buttonType == ContainerToolbar.ButtonType.Favourite)
            {
                AddToFavourites();
                return;
            }

            if (buttonType == ContainerToolbar.ButtonType.Mail)
            {
                return;
            }
        }
        
        private void ToggleLeftPanel()
        {
            // The flag flips first. Any running fade is killed, so a quick second press reverses
            // from the current alpha. Input is switched on or off only when the fade completes.
            _leftPanelVisible = !_leftPanelVisible;
            _leftPanelTween?.Kill();
            var endAlpha = _leftPanelVisible ? 1 : 0;
            _leftPanelTween = leftPanel.DOFade(endAlpha, 0.1f).OnComplete(() =>
            {
                leftPanel.interactable = _leftPanelVisible;
                leftPanel.blocksRaycasts = _leftPanelVisible;
            });
            
            // A pivot of 1 is used while the panel is shown and 0.5 while it is hidden, tweened on
            // both galleries.
            imageGallery.AlignImages(_leftPanelVisible ? 1 : 0.5f);
            floorPlanGallery.AlignImages(_leftPanelVisible ? 1 : 0.5f);
        }

        private void ToggleGalleries()
        {
            // Both galleries are toggled together. After a split the floor plan gallery starts
            // hidden, so only one of them shows at a time.
            imageGallery.Toggle();
            floorPlanGallery.Toggle();
        }

        private async void AddToFavourites()
        {
            // If the view model reports failure, the Favourite button is toggled back so it does
            // not show the press.
            var success = await _viewModel.AddToFavourites();
            if (!success) toolbar.ToggleButton(ContainerToolbar.ButtonType.Favourite);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The view model and gallery handlers that were subscribed are removed again.
            foreach (var row in _dimensionRows)
            {
                row.OnClick -= _viewModel.ToggleDimensionsUnit;
            }

            if (_totalRow != null) _totalRow.OnClick -= _viewModel.ToggleDimensionsUnit;
            
            imageGallery.OnGalleryItemSelected -= OnGalleryItemSelected;
            floorPlanGallery.OnGalleryItemSelected -= OnGalleryItemSelected;
        }
    }
}
