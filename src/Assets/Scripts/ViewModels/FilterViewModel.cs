/*
 * Loads a development's plots, root plot containers and theme. From them it works out price and
 * bedroom ranges and a set of status toggles, then marks each plot and container as inside or
 * outside the current filter. Setting a selected bound or toggling a status only raises a dirty
 * flag. A one-second loop started by StartUpdating polls that flag, reapplies the filter,
 * publishes the matching plots through Plots and raises FiltersUpdated. StopUpdating ends the loop
 * and ignores further changes until StartUpdating runs again. Price limits are held in thousands
 * and multiplied back by 1000 when plots are compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Services;

namespace BraviLor.Scripts.ViewModels
{
    public class FilterViewModel : ViewModel<FilterViewModel>
    {
        private readonly ApplicationViewModel _appViewModel;
        private readonly IGetPlotsService _plotsService;
        private readonly IGetRootPlotContainersService _rootPlotContainersService;
        private readonly IGetThemeService _themeService;
        
        /// <summary>
        /// Limits of the whole plot list, with prices in thousands: a cheapest plot priced 185000
        /// gives PriceMin 185.
        /// </summary>
        public double PriceMin { get; set; }
        public double PriceMax { get; set; }
        public double BedroomMin { get; set; }
        public double BedroomMax { get; set; }
        
        /// <summary>
        /// While false, FilterIsDirty does nothing, so bound changes made after StopUpdating are
        /// not picked up later.
        /// </summary>
        private bool _canSetFilterToDirty = true;
        private List<PlotStatusFilter> _statusFilters;
        /// <summary>
        /// Set by FilterIsDirty and cleared by OnFilterUpdateTick once the filter has been
        /// reapplied.
        /// </summary>
        private bool _isFilterBoundaryChanged = false;
        private double _selectedBedroomMin;
        private double _selectedBedroomMax;
        private double _selectedPriceMin;
        private double _selectedPriceMax;
        private string _currency;
        /// <summary>
        /// _plotList holds every plot of the development, while _filteredPlotList, exposed as
        /// Plots, holds only those currently inside the filter.
        /// </summary>
        private List<Plot> _plotList = new List<Plot>();
        private List<Plot> _filteredPlotList = new List<Plot>();
        private List<PlotContainer> _plotContainers;
        /// <summary>
        /// Controls the polling loop; StartUpdating cancels and replaces it so that only one loop
        /// runs at a time.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public event EventHandler FiltersUpdated;

        /// <summary>
        /// Each selected-bound setter only flags the filter as dirty; the plots are re-evaluated on
        /// the next one-second tick.
        /// </summary>
        public double SelectedBedroomMin
        {
            get => _selectedBedroomMin;
            set
            {
                _selectedBedroomMin = value;
                FilterIsDirty();
            }
        }

        public double SelectedBedroomMax
        {
            get => _selectedBedroomMax;
            set
            {
                _selectedBedroomMax = value;
                FilterIsDirty();
            }
        }

        public double SelectedPriceMin
        {
            get => _selectedPriceMin;
            set
            {
                _selectedPriceMin = value;
                FilterIsDirty();
            }
        }

        public double SelectedPriceMax
        {
            get => _selectedPriceMax;
            set
            {
                _selectedPriceMax = value;
                FilterIsDirty();
            }
        }

        public List<PlotStatusFilter> StatusFilters
        {
            get => _statusFilters;
            set => SetProperty(ref _statusFilters, value);
        }

        public string Currency
        {
            get => _currency;
            set => SetProperty(ref _currency, value);
        }

        /// <summary>
        /// Replaced by a new list each time the filter is reapplied, so bound views see a property
        /// change rather than in-place edits.
        /// </summary>
        public List<Plot> Plots
        {
            get => _filteredPlotList;
            set => SetProperty(ref _filteredPlotList, value);
        }

        public List<PlotContainer> PlotContainers
        {
            get => _plotContainers;
            set => SetProperty(ref _plotContainers, value);
        }

        public FilterViewModel(ApplicationViewModel appViewModel, 
            IGetPlotsService plotsService, 
            IGetRootPlotContainersService rootPlotContainersService, IGetThemeService themeService)
        {
            _appViewModel = appViewModel;
            _plotsService = plotsService;
            _rootPlotContainersService = rootPlotContainersService;
            _themeService = themeService;
            // Initialization is fire-and-forget, so plots, containers and status filters may not
            // be loaded yet when the constructor returns.
            InitializeFilterViewModel();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Removes the handlers attached in FillStatusFiltersArray; nothing is attached if the
        /// filters were never created.
        /// </summary>
        public override void Destroy()
        {
            if (StatusFilters == null)
                return;

            foreach (var status in StatusFilters)
                status.PropertyChanged -= OnFilterStatusChanged;
        }

        /// <summary>
        /// Marks every container and plot as inside the filter without changing the selected bounds
        /// or the Plots list.
        /// </summary>
        public void Reset()
        {
            foreach (PlotContainer container in _plotContainers)
            {
                container.IsInFilterBoundary = true;
            }

            foreach (Plot plot in _plotList)
            {
                plot.IsInFilterBoundary = true;
            }
        }
        
        /// <summary>
        /// The order matters: limits need the plots, and the boundary check reads the containers
        /// and the status filters, so it runs last.
        /// </summary>
        private async void InitializeFilterViewModel()
        {
            List<Plot> plots = await _plotsService.Get(_appViewModel.ActiveDevelopmentInfo);
            // Plots receives the service result unchanged, while _plotList falls back to an empty
            // list when the service returns null.
            _plotList = plots ?? new List<Plot>();
            Plots = plots;
            PlotContainers = await _rootPlotContainersService.Get(_appViewModel.ActiveDevelopmentInfo);
            CalculatePriceAndBedroomLimits();
            await FillStatusFiltersArray();
            CheckContainersAreInFilterBoundary();
        }

        public void CalculatePriceAndBedroomLimits()
        {
            // Min and Max throw on an empty list; the catch then applies the default limits
            // instead.
            try
            {
                if (_plotList != null)
                {
                    PriceMin = (_plotList.Min(plot => plot.Price)) / 1000;
                    PriceMax = (_plotList.Max(plot => plot.Price)) / 1000;
                    BedroomMin = _plotList.Min(plot => plot.Type.NumberBeds);
                    BedroomMax = _plotList.Max(plot => plot.Type.NumberBeds);
                }
                else
                {
                    SetDefaultLimitValues();
                }
            }
            catch (Exception)
            {
                SetDefaultLimitValues();
            }

            // A zero maximum, for example when every plot is priced 0, is widened so the range is
            // not empty.
            if (PriceMax is 0)
                PriceMax = 5000;

            if (BedroomMax is 0)
                BedroomMax = 4;

            // Resets the selection to the full range, and each assignment flags the filter as
            // dirty.
            SelectedPriceMin = PriceMin;
            SelectedPriceMax = PriceMax;
            SelectedBedroomMin = BedroomMin;
            SelectedBedroomMax = BedroomMax;
            
            // The currency symbol comes from the plot with the lowest Number and falls back to "€"
            // when there are no plots.
            if (_plotList != null)
                Currency = _plotList.Count > 0 ? _plotList.OrderBy(plot => plot.Number).ToList()[0].RawCurrency : "€";
        }
        
        /// <summary>
        /// Runs once per second; it does nothing unless something changed, so FiltersUpdated is
        /// raised only after a change.
        /// </summary>
        private void OnFilterUpdateTick()
        {
            if (!_isFilterBoundaryChanged) 
                return;
            
            CheckContainersAreInFilterBoundary();
            _isFilterBoundaryChanged = false;
            FiltersUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only the limits are set here; CalculatePriceAndBedroomLimits copies them into the
        /// selected values afterwards.
        /// </summary>
        private void SetDefaultLimitValues()
        {
            PriceMin = 0;
            PriceMax = 500;
            BedroomMin = 1;
            BedroomMax = 4;
            Currency = "€";
        }
        
        /// <summary>
        /// Creates one switched-on filter per theme availability status, skipping the status whose
        /// name matches the hidden name case-insensitively. Each filter is subscribed so that
        /// toggling it flags the filter as dirty.
        /// </summary>
        private async UniTask FillStatusFiltersArray()
        {
            StatusFilters = new List<PlotStatusFilter>();
            Theme theme = await _themeService.Get(_appViewModel.ActiveDevelopmentInfo);
            
            foreach (AvailabilityStatusTheme statusTheme in theme.AvailabilityStatusThemeList)
            {
                if (!string.Equals(statusTheme.Name, Constants.HiddenStatusName,
                    StringComparison.OrdinalIgnoreCase))
                {
                    StatusFilters.Add(new PlotStatusFilter
                    {
                        FilterName = statusTheme.Name,
                        Status = statusTheme.Id,
                        IsOn = true,
                        Color = statusTheme.Color
                    });
                    // ^1 selects the filter that was just added.
                    StatusFilters[^1].PropertyChanged += OnFilterStatusChanged;
                }
            }
        }

        private void OnFilterStatusChanged(object sender, string e)
        {
            FilterIsDirty();
        }

        /// <summary>
        /// A plot passes only if both the status check and the range check succeed, and Plots is
        /// rebuilt from the plots that pass. Containers of type BlockFloor are not re-evaluated.
        /// </summary>
        private void CheckContainersAreInFilterBoundary()
        {
            if (_appViewModel != null && (_plotContainers != null || _plotList != null))
            {
                foreach (Plot plot in _plotList)
                {
                    plot.IsInFilterBoundary = CheckPlotIsInStatusFilter(plot) && CheckPlotIsInPriceAndBedroomFilters(plot);
                }

                Plots = _plotList.Where(plot => plot.IsInFilterBoundary).ToList();

                if (_plotContainers != null)
                {
                    List<PlotContainer> containersToCheck = _plotContainers.FindAll(container => container.Type != PlotContainerTypes.BlockFloor);
                    foreach (PlotContainer container in containersToCheck)
                    {
                        if (container.AllSubPlots != null)
                            container.IsInFilterBoundary = !container.AllSubPlots.TrueForAll(plot => !plot.IsInFilterBoundary);
                    }
                }
            }
        }

        private bool CheckPlotIsInPriceAndBedroomFilters(Plot subPlot)
        {
            // Both bounds are inclusive. With a selected price range of 200–350, plots at 200000
            // and 350000 pass and one at 199999 fails. Bedroom counts are compared without
            // scaling.
            bool isInside = !(subPlot.Price < SelectedPriceMin * 1000) &&
                            !(subPlot.Price > SelectedPriceMax * 1000) && 
                            !(subPlot.Type.NumberBeds < SelectedBedroomMin) &&
                            !(subPlot.Type.NumberBeds > SelectedBedroomMax);

            return isInside;
        }

        /// <summary>
        /// The switched-on statuses are gathered on every call. A plot passes only if its status
        /// equals one of them, so with every toggle off no plot passes.
        /// </summary>
        private bool CheckPlotIsInStatusFilter(Plot subPlot)
        {
            List<int> currentSelectedStatuses = new List<int>();
            foreach (var filter in StatusFilters)
            {
                if (filter.IsOn)
                    currentSelectedStatuses.Add(filter.Status);
            }
            return currentSelectedStatuses.Contains(subPlot.Status);
        }

        /// <summary>
        /// Public so that other code can force the filter to be reapplied on the next tick.
        /// </summary>
        public void FilterIsDirty()
        {
            if (_canSetFilterToDirty)
                _isFilterBoundaryChanged = true;
        }

        /// <summary>
        /// Cancelling ends the polling loop. The dirty flag is not cleared, so a change still
        /// pending is applied once StartUpdating runs.
        /// </summary>
        public void StopUpdating()
        {
            _canSetFilterToDirty = false;
            _cancellationTokenSource.Cancel();
        }

        public void StartUpdating()
        {
            _canSetFilterToDirty = true;
            // Cancelling the previous source first stops any loop already running, so calling
            // StartUpdating twice does not poll twice.
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            LateUpdate().Forget();
        }

        private async UniTaskVoid LateUpdate()
        {
            // The token is captured once, so this loop stops only when its own source is
            // cancelled, even after StartUpdating has replaced the field.
            CancellationToken token = _cancellationTokenSource.Token;
            while (!token.IsCancellationRequested)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: token);
                OnFilterUpdateTick();
            }
        }
    }
}
