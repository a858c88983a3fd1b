/*
 * Presents one plot's name and detail line in a plot detail container. It also switches the metric
 * flag for every plot of the active development and adds the plot to the user's favourites. It
 * listens to the application's PlotsUpdated event and re-announces Plot when that event fires, so
 * bound views refresh after a unit toggle. Destroy removes that subscription.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.Utilities;

namespace BraviLor.Scripts.ViewModels
{
    public class PlotDetailContainerViewModel : ContainerViewModel
    {
        private Plot _plot;
        private string _plotName;
        private string _plotDetail;
        private readonly ApplicationViewModel _applicationViewModel;
        private readonly IGetPlotsService _getPlotsService;
        private readonly IFavouritesService _favouritesService;

        public Plot Plot
        {
            get => _plot;
            set
            {
                // The texts are computed before Plot notifies, so listeners to Plot already see
                // the matching PlotName and PlotDetail.
                SetTexts(value);
                SetProperty(ref _plot, value);
            }
        }
        public string PlotName { 
            get => _plotName; 
            set => SetProperty(ref _plotName, value);
        }
        public string PlotDetail { 
            get => _plotDetail; 
            set => SetProperty(ref _plotDetail, value);
        }

        public PlotDetailContainerViewModel(ApplicationViewModel applicationViewModel, IGetThemeService getThemeService,
            IGetPlotsService getPlotsService, IFavouritesService favouritesService) : base(applicationViewModel, getThemeService)
        {
            _applicationViewModel = applicationViewModel;
            _getPlotsService = getPlotsService;
            _favouritesService = favouritesService;
            _applicationViewModel.PlotsUpdated += UpdatePlot;
        }

        public async void ToggleDimensionsUnit()
        {
            // The new flag is the inverse of the shown plot's current value and is applied to all
            // plots, so a mixed list ends up uniform.
            bool isMetric = !_plot.Type.IsMetric;
            List<Plot> plots = await _getPlotsService.Get(_applicationViewModel.ActiveDevelopmentInfo);
            foreach (Plot plot in plots)
            {
                plot.Type.IsMetric = isMetric;
            }
            
            // Fires UpdatePlot on this instance and notifies every other subscriber.
            _applicationViewModel.PlotsUpdated?.Invoke();
        }

        public async Task<bool> AddToFavourites()
        {
            string email = _applicationViewModel.UserEmail;
            // Without a user email no service call is made and the result is false.
            if (string.IsNullOrEmpty(email)) 
                return false;
            
            return await _favouritesService.AddPlotsToFavourites(email, new List<int>{_plot.Id}, _applicationViewModel.ActiveDevelopmentInfo.RegistrationKey);
        }
        
        
        
        private void UpdatePlot()
        {
            NotifyPropertyChanged(nameof(Plot));
        }

        private void SetTexts(Plot plot)
        {
            // For example, a plot with Number 12 gives "Plot 12".
            PlotName = "Plot "+ plot.Number;
                
            // The separator is TextMeshPro rich text that draws a dimmed slash and then restores
            // full opacity. Each optional part is prefixed with it and is left out when blank.
            string locationText = !string.IsNullOrWhiteSpace(plot.Location)
                ? "<alpha=#66> / <alpha=#FF>" + plot.GetLocationText("<alpha=#66> / <alpha=#FF>")
                : "";
                
            string detailText = plot.Name + locationText;

            // The floor is left out when it is blank or "-".
            if (!string.IsNullOrWhiteSpace(plot.ParentBuildingFloor) && plot.ParentBuildingFloor != "-")
            {
                detailText = detailText + "<alpha=#66> / <alpha=#FF>" + plot.ParentFloorName;
            }
            if (!string.IsNullOrWhiteSpace(plot.Type.Description))
            {
                detailText = detailText + "<alpha=#66> / <alpha=#FF>" + plot.Type.Description;
            }

            PlotDetail = detailText;
        }

        public override void Destroy()
        {
            base.Destroy();
            // Removes the subscription added in the constructor, so the application view model no
            // longer calls this instance.
            _applicationViewModel.PlotsUpdated -= UpdatePlot;
        }
    }
}
