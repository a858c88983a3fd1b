/*
 * Checks the plot filter view model: once the app has started and the status filters are filled,
 * it changes price, bedroom and status choices, waits for the filter's periodic update, and
 * compares the remaining plot ids, the FiltersUpdated count and the filter-boundary flags on the
 * plot containers.
 */
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.ViewModels;
using Xunit;

namespace BraviLor.Tests
{
    // The plot filter over development 1's plots (prices 0 to 430,000, 1 to 4 bedrooms, statuses 1-5, 5 Hidden).
    public class FilterTests
    {
        /// <summary>
        /// The filter counts as loaded once StatusFilters is non-null and non-empty; tests read it
        /// only after that.
        /// </summary>
        private static FilterViewModel StartedFilter()
        {
            World.Started();
            var filter = IoC.Resolve<FilterViewModel>();
            World.Run(() => filter.StatusFilters is { Count: > 0 });
            return filter;
        }

        private static List<int> Ids(IEnumerable<Plot> plots) => plots.Select(p => p.Id).OrderBy(i => i).ToList();

        [Fact]
        public void LimitsComeFromThePlotsAndStatusFiltersFromTheThemeWithoutHidden()
        {
            var filter = StartedFilter();

            // Prices are in thousands, so the top price of 430,000 reads as 430.
            Assert.Equal((0d, 430d, 1d, 4d), (filter.PriceMin, filter.PriceMax, filter.BedroomMin, filter.BedroomMax));
            Assert.Equal(new[] { "Available", "Reserved", "Sold", "Coming Soon" }, filter.StatusFilters.Select(s => s.FilterName));
            Assert.All(filter.StatusFilters, s => Assert.True(s.IsOn));
        }

        [Fact]
        public void ChangedRangesMarkPlotsAndContainersWithInclusiveBoundsAndRaiseFiltersUpdated()
        {
            var filter = StartedFilter();
            var updates = 0;
            filter.FiltersUpdated += (_, _) => updates++;
            // Updating starts before the changes; both changes made before the wait must produce a
            // single FiltersUpdated event.
            filter.StartUpdating();

            // 329.95 is £329,950, plot 12's exact price, so it is kept only because the upper
            // bound is inclusive; the bedroom minimum of 3 is inclusive too.
            filter.SelectedPriceMax = 329.95;
            filter.SelectedBedroomMin = 3;
            World.Wait(1.5f);

            Assert.Equal(1, updates);
            Assert.Equal(new List<int> { 11, 12 }, Ids(filter.Plots));
            var containers = World.Await(IoC.Resolve<IGetRootPlotContainersService>().Get(IoC.Resolve<ApplicationViewModel>().ActiveDevelopmentInfo));
            var site = containers.Single();
            Assert.True(site.IsInFilterBoundary);
            Assert.True(site.SubPlotContainers.Single().IsInFilterBoundary);
        }

        [Fact]
        public void StatusToggleMarksTheFilterDirtyAndLeavesOutThatStatus()
        {
            var filter = StartedFilter();
            var updates = 0;
            filter.FiltersUpdated += (_, _) => updates++;
            filter.StartUpdating();

            // Turning Available off leaves plots 13, 14 and 16, which have other statuses.
            filter.StatusFilters.Single(s => s.FilterName == "Available").IsOn = false;
            World.Wait(1.5f);

            Assert.Equal(1, updates);
            Assert.Equal(new List<int> { 13, 14, 16 }, Ids(filter.Plots));
        }

        [Fact]
        public void ChangesAfterTheFirstTickAreAppliedToo()
        {
            var filter = StartedFilter();
            // The first update runs with nothing changed; a change made after it must still be
            // applied on a later one.
            filter.StartUpdating();
            World.Wait(1.5f);

            filter.SelectedBedroomMin = 3;
            World.Wait(1.5f);

            Assert.Equal(new List<int> { 11, 12, 13, 14 }, Ids(filter.Plots));
        }

        /// <summary>
        /// The returned task never completes, so a filter built on it never fills its status
        /// filters.
        /// </summary>
        private class PendingPlots : IGetPlotsService
        {
            public Task<List<Plot>> Get(BraviLor.Scripts.Models.DevelopmentInfo developmentInfo) => new TaskCompletionSource<List<Plot>>().Task;
        }

        [Fact]
        public void DestroyBeforeTheStatusFiltersAreFilled()
        {
            World.Fresh();
            // Destroy must not throw on a filter whose plots are still pending; the two null
            // arguments are never needed on this path.
            new FilterViewModel(IoC.Resolve<ApplicationViewModel>(), new PendingPlots(), null, null).Destroy();
        }

        [Fact]
        public void InADevelopmentGroupTheFilterHoldsTheActiveDevelopmentsPlots()
        {
            // Starts with a development group's key; the filter must hold only the active
            // development's plots, ids 21 to 23.
            World.Started(3, Api.Key3);
            var filter = IoC.Resolve<FilterViewModel>();
            World.Run(() => filter.StatusFilters is { Count: > 0 });

            Assert.Equal(new List<int> { 21, 22, 23 }, Ids(filter.Plots));
        }
    }
}
