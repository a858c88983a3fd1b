/*
 * Gives the availability container the plot listing settings and the current plot list. Init
 * asynchronously fetches listing settings for the application's active development and then takes
 * the filter view model's Plots. After that, each FiltersUpdated event from the filter view model
 * assigns its Plots again, so this list follows whatever the filter currently holds.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.App;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Services;

namespace BraviLor.Scripts.ViewModels
{
    public class AvailabilityContainerViewModel : ContainerViewModel
    {
        private readonly ApplicationViewModel _applicationViewModel;
        private readonly FilterViewModel _filterViewModel;
        private readonly IGetPlotListingSettingsService _getPlotListingSettingsService;
        private readonly IGetPlotsService _getPlotsService;
        

        /// <summary>
        /// Both lists start empty, so Plots and PlotListingSettingsList are non-null before Init
        /// completes.
        /// </summary>
        private List<Plot> _plots = new List<Plot>();
        private List<PlotListingSettings> _plotListingSettingsList = new List<PlotListingSettings>();

        public AvailabilityContainerViewModel(ApplicationViewModel applicationViewModel, FilterViewModel filterViewModel, IGetThemeService getThemeService, IGetPlotListingSettingsService getPlotListingSettingsService, IGetPlotsService getPlotsService) : base(applicationViewModel, getThemeService)
        {
            _applicationViewModel = applicationViewModel;
            _filterViewModel = filterViewModel;
            _getPlotListingSettingsService = getPlotListingSettingsService;
            _getPlotsService = getPlotsService;
            // Subscribing in the constructor means filter changes update Plots even before Init
            // has been awaited.
            _filterViewModel.FiltersUpdated  += FilterViewModelOnFiltersUpdated;
        }

        public List<Plot> Plots
        {
            get => _plots;
            set => SetProperty(ref _plots, value);
        }

        public List<PlotListingSettings> PlotListingSettingsList
        {
            get => _plotListingSettingsList;
            set => SetProperty(ref _plotListingSettingsList, value);
        }

        public async UniTask Init()
        {
            DevelopmentInfo devInfo = _applicationViewModel.ActiveDevelopmentInfo;
            // The settings reflect whichever development is active when Init is called, and a
            // later change to ActiveDevelopmentInfo does not fetch them again.
            PlotListingSettingsList = await _getPlotListingSettingsService.Get(devInfo);
            Plots = _filterViewModel.Plots;
        }

        private void FilterViewModelOnFiltersUpdated(object sender, EventArgs e)
        {
            Plots = _filterViewModel.Plots;
        }
    }
}
