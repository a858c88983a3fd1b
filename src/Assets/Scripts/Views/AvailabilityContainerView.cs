/*
 * Shows a list of plots inside a movable container window, as rows in a virtual scroller, and
 * re-sorts them when the static header events fire. Rows are created and recycled on demand
 * through the scroller delegate methods, and each one is given the listing settings and the column
 * widths read from the header. Assigning Plots, whether from a binding or from a sort, resets the
 * column widths and reloads the scroller one frame later. A row selected by the user is passed on
 * through OpenPlotDetail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using Lean.Touch;
using Peppermint.DataBinding;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.App;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.ViewModels;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BraviLor.Scripts.Views
{
    public class AvailabilityContainerView : ContainerView, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Every row is a pooled instance of this prefab, handed out by the scroller.
        /// </summary>
        [SerializeField] private AvailabilityItemView itemPrefab;
        [SerializeField] private AvailabilityHeaderView header;
        [SerializeField] private EnhancedScroller enhancedScroller;
        [SerializeField] private RectTransform content;

        /// <summary>
        /// Each recycled row appears here once. That lets GetCellView subscribe to its OnSelected a
        /// single time, and lets OnDestroy unsubscribe every row.
        /// </summary>
        private readonly List<AvailabilityItemView> _activeItems = new();
        private List<Plot> _plots = new();
        /// <summary>
        /// Assigning a new list starts a reload, so each sort below redraws just by assigning the
        /// result.
        /// </summary>
        public List<Plot> Plots { get => _plots; set { _plots = value; LoadPlots(); } }
        public List<PlotListingSettings> PlotListingSettingsList { get; set; } = new();

        /// <summary>
        /// Column widths read from the header. They stay null until LateUpdateSize runs.
        /// </summary>
        private Dictionary<PlotListingPropertyType, float> _plotPropertySize;
        private Dictionary<int, float> _customPropertySize;

        public Action<Plot> OpenPlotDetail;

        protected override void Awake()
        {
            base.Awake();

            // Static event bus always last in the Awake
            AvailabilityHeaderView.OnSelected += OnSelected;
            // The events are static, so every open availability container re-sorts its own list
            // when any header raises them.
            AvailabilityHeaderView.OnCustomSelected += OnCustomSelected;

            enhancedScroller.Delegate = this;
        }

        public void Init(AvailabilityContainerViewModel viewModel)
        {
            base.Init(viewModel);
            LoadPlotListingSettings();
            LoadPlots();
        }

        /// <summary>
        /// Pairs with GetCellView: the scroller asks for one cell per plot, using data indices from
        /// 0 to Count - 1.
        /// </summary>
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return Plots.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row has the same fixed height of 30, whatever its content.
            return 30;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Gets a recycled or new row from the scroller's pool. If the cell cannot be cast to
            // AvailabilityItemView, an exception is thrown rather than a null being returned.
            var item = enhancedScroller.GetCellView(itemPrefab) as AvailabilityItemView;
            
            if (item == null)
            {
                throw new NullReferenceException();
            }

            // The Is...Set flags mean a recycled row skips setup it already has. Widths that
            // change later reach the row through LateUpdateSize instead.
            if (!item.IsSettingSet) item.SetListingSetting(PlotListingSettingsList);
            if (!item.IsSizeSet) item.SetPropertySize(_plotPropertySize);
            if (!item.IsCustomSizeSet) item.SetCustomPropertySize(_customPropertySize);

            item.SetData(Plots[dataIndex]);
            // Alternating backgrounds: data indices 0, 2, 4 get true and 1, 3 get false.
            item.ToggleBackground(dataIndex % 2 == 0);

            if (!_activeItems.Contains(item))
            {
                item.OnSelected += OnItemSelected;
                _activeItems.Add(item);
            }

            return item;
        }

        private void OnItemSelected(Plot plot)
        {
            // Leaves fullscreen and raises this container before the detail window opens, so the
            // new window is not hidden behind it.
            if (IsFullscreen) ToggleFullscreen();
            BringToFront();
            OpenPlotDetail?.Invoke(plot);
        }

        protected override void AddBindings()
        {
            base.AddBindings();
            // Binds both properties by name. An update from the view model goes through the Plots
            // setter and reloads the list.
            Bindings.Add(new Binding(nameof(Plots), this, nameof(Plots)));
            Bindings.Add(new Binding(nameof(PlotListingSettingsList), this, nameof(PlotListingSettingsList)));
        }

        protected override void OnSizeChange(Vector2 size)
        {
            base.OnSizeChange(size);

            // Scales the content uniformly to fit the new height. For example, a size.y of 600
            // against a content height of 300 gives a scale of 2.
            var contentScale = size.y / content.sizeDelta.y;
            content.localScale = new Vector3(contentScale, contentScale, 1f);
        }

        private async void LateUpdateSize()
        {
            // Waits one Update frame before reading the header. It then pushes the widths to every
            // tracked row, including rows whose size flags are already set.
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);

            _plotPropertySize = header.GetPropertySize();
            _customPropertySize = header.CustomPropertySize();
            foreach (var item in _activeItems)
            {
                item.SetPropertySize(_plotPropertySize);
                item.SetCustomPropertySize(_customPropertySize);
            }
        }

        private async void LoadPlots()
        {
            // Not awaited, so the size refresh runs alongside the one-frame delay before
            // ReloadData rebuilds the cells.
            LateUpdateSize();
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            enhancedScroller.ReloadData();
        }

        private void LoadPlotListingSettings()
        {
            header.SetListingSetting(PlotListingSettingsList);
        }

        private void OnCustomSelected(int customId)
        {
            // Orders plots by the value of the custom field with this id. A plot that lacks the
            // field gets a null key.
            Plots = Plots.OrderBy(x => x.CustomFields.Find(field => field.CustomFieldId == customId)?.FieldValue).ToList();
            LoadPlots();
        }

        private void OnSelected(PlotListingPropertyType propertyType)
        {
            switch (propertyType)
            {
                case PlotListingPropertyType.Area:
                    // A parse that fails or an area that is missing sorts as 0. For example,
                    // "12.5" becomes 12.5 and "n/a" becomes 0. The invariant culture makes "." the
                    // decimal separator.
                    Plots = Plots.OrderBy(x => float.TryParse(x.Type.Area, NumberStyles.Float, CultureInfo.InvariantCulture, out var area) ? area : 0).ToList();
                    LoadPlots();
                    break;
                case PlotListingPropertyType.Description:
                    Plots = Plots.OrderBy(x => x.Description).ToList();
                    LoadPlots();
                    break;
                case PlotListingPropertyType.Floor:
                    Plots = Plots.OrderBy(x => x.StoreyCount).ToList();
                    LoadPlots();
                    break;
                case PlotListingPropertyType.Location:
                    Plots = Plots.OrderBy(x => x.Location).ToList();
                    LoadPlots();
                    break;
                case PlotListingPropertyType.Name:
                    Plots = Plots.OrderBy(x => x.Name).ToList();
                    LoadPlots();
                    break;
                case PlotListingPropertyType.Price:
                    Plots = Plots.OrderBy(x => x.Price).ToList();
                    LoadPlots();
                    break;
                case PlotListingPropertyType.Storey:
                    Plots = Plots.OrderBy(x => x.StoreyCount).ToList();
                    LoadPlots();
                    break;
                case PlotListingPropertyType.BaseStorey:
                    Plots = Plots.OrderBy(x => x.BaseStorey).ToList();
                    LoadPlots();
                    break;
                case PlotListingPropertyType.PlotNumber:
                    // Plot numbers are compared as integers, so "10" comes after "9". A number
                    // that is not an integer, such as "7A", sorts as 0.
                    Plots = Plots.OrderBy(x => int.TryParse(x.Number, out var number) ? number : 0).ToList();
                    LoadPlots();
                    break;
                case PlotListingPropertyType.NumberOfBeds:
                    Plots = Plots.OrderBy(x => x.Type.NumberBeds).ToList();
                    LoadPlots();
                    break;
            }
        }

        public override void OnGestureActive(List<LeanFinger> gestureFingers)
        {
            base.OnGestureActive(gestureFingers);
            // Ends any drag in progress on the scroll rect when a multi-finger gesture starts on
            // the container.
            enhancedScroller.ScrollRect.OnEndDrag(new PointerEventData(EventSystem.current));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Static event bus always last in the Destroy
            AvailabilityHeaderView.OnSelected -= OnSelected;
            AvailabilityHeaderView.OnCustomSelected -= OnCustomSelected;
            // Detaches this view's handler from every row it has subscribed.
            foreach (var item in _activeItems)
            {
                item.OnSelected -= OnItemSelected;
            }
        }
    }
}
