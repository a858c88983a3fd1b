/*
 * Opens the availability list in wall mode and checks its columns, sorting, filtering and the plot
 * detail opened from a row, including dimensions, media galleries, favourites and the font tester
 * panel. Other tests work on the plot models themselves, read from the plots service or
 * deserialised from API JSON, to check price texts, location and floor lookups through parent
 * containers, custom field currency, dimension ordering and the unit switch. The list helpers read
 * the display snapshot, grouping visible cells into rows by height on screen.
 */
using BraviLor.Player;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.Customer;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.ViewModels;
using BraviLor.Scripts.Views;
using Newtonsoft.Json;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace BraviLor.Tests
{
    // The availability list, the plot detail and the font tester, on development 1's plots 1-8 (ids 11-18).
    public class PlotTests
    {
        /// <summary>
        /// The dimmed slash that joins the parts of a plot's detail subtitle.
        /// </summary>
        private const string Sep = "<alpha=#66> / <alpha=#FF>";

        /// <summary>
        /// The optional action runs after wall mode starts but before the list opens, so a test can
        /// alter plot data the list will then show; the last Menu tap closes the menu again.
        /// </summary>
        private static void OpenList(Action before = null)
        {
            World.WallMode();
            before?.Invoke();
            World.Tap("Menu");
            World.Tap("Availability");
            World.Tap("Menu");
        }

        /// <summary>
        /// Groups cells by exact y, takes the highest row first, and orders each row's cells left
        /// to right.
        /// </summary>
        private static List<List<Shown>> Rows() => Display.Visible().Where(s => s.Path.EndsWith("PlotRow/Column"))
            .GroupBy(s => s.Rect.y).OrderByDescending(g => g.Key).Select(g => g.OrderBy(s => s.Rect.x).ToList()).ToList();

        /// <summary>
        /// The first cell of each row is the plot number.
        /// </summary>
        private static List<string> Numbers() => Rows().Select(r => r[0].Text).ToList();

        private static List<string> Texts(string pathEnd) => Display.Visible().Where(s => s.Path.EndsWith(pathEnd)).Select(s => s.Text).ToList();

        /// <summary>
        /// Null when the part is not shown; throws if it is shown more than once.
        /// </summary>
        private static string Detail(string part) => Texts("PlotDetailContainer/Content/" + part).SingleOrDefault();

        private static Shown At(string pathEnd) => Display.Visible().SingleOrDefault(s => s.Path.EndsWith(pathEnd));

        private static bool Showing(string sprite) => Display.Visible().Any(s => s.Sprite == sprite);

        /// <summary>
        /// Blocks on the plots service for the active development and keys the plots by id.
        /// </summary>
        private static Dictionary<int, Plot> Plots() => World.Await(IoC.Resolve<IGetPlotsService>()
            .Get(IoC.Resolve<ApplicationViewModel>().ActiveDevelopmentInfo)).ToDictionary(p => p.Id);

        /// <summary>
        /// The JSON uses single quotes, which Newtonsoft accepts; doubled braces are literal braces
        /// in the interpolated string, and the three arguments are spliced in as raw JSON.
        /// </summary>
        private static Plot FromApi(string fields, string dimensions, string areas) => JsonConvert.DeserializeObject<PlotApiResultModel>(
            $"{{'LightId':'1','Currency':'£','PlotSpecificAssets':[],'PlotReferenceAssets':[],'CustomFields':{fields}," +
            $"'PlotType':{{'Assets':[],'Dimensions':{dimensions},{areas}}}}}").FromApi();

        [Fact]
        public void AvailabilityListShowsThePlotsInTheListingColumnsSortsByATappedHeaderAndOpensATappedPlot()
        {
            OpenList();
            var headers = Display.Visible().Where(s => s.Path.EndsWith("Header/HeaderColumn")).ToList();
            var rows = Rows();

            Assert.Equal(new[] { "Plot", "House Type", "Description", "Location", "Area (sq.m)", "Parking", "Price" }, headers.Select(h => h.Text));
            Assert.Equal(new[] { 96d, 192, 240, 144, 120, 168, 240 }, headers.Select(h => Math.Round(h.Rect.width)));
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, rows.Select(r => r[0].Text));
            Assert.Equal(new[] { "5", "Apartment A", "1 bedroom apartment", "Block A", "51", "Allocated", "£185,000" }, rows[4].Select(c => c.Text));
            // Every cell's left and right edges must match some header within one pixel in total.
            Assert.All(rows.SelectMany(r => r), c => Assert.Contains(headers, h => Math.Abs(h.Rect.xMin - c.Rect.xMin) + Math.Abs(h.Rect.xMax - c.Rect.xMax) < 1));
            // Four of the seven rows carry a background image.
            Assert.Equal(4, Display.Visible().Count(s => s.Path.EndsWith("PlotRow") && s.Kind == "image"));

            World.Tap("Price");
            // Tapping a header re-sorts by that column; a second header replaces the first order.
            Assert.Equal(new[] { "6", "5", "7", "1", "2", "3", "4" }, Numbers());
            World.Tap("Parking");
            Assert.Equal(new[] { "1", "6", "5", "3", "4", "2", "7" }, Numbers());
            World.Tap("5");
            Assert.Equal("Plot 5", Detail("Title"));
        }

        [Fact]
        public void PlotDetailShowsThePlotAndADimensionRowTapTogglesMetricAndImperialForEveryPlot()
        {
            OpenList();
            World.Tap("2");

            Assert.Equal(("Plot 2", "£329,950", "£65,990 - HELP TO BUY"), (Detail("Title"), Detail("Price"), Detail("HelpToBuyPrice")));
            Assert.Equal("The Ashby / 3 bedroom semi-detached house", Detail("Subtitle"));
            Assert.Equal("Dimensions are approximate and may vary.", Detail("Disclaimer"));
            // The dimension rows stay hidden until the dimensions button is tapped.
            Assert.Empty(Texts("/Key"));

            World.Tap("dimensions");
            Assert.Equal(new[] { "Kitchen / Dining", "Living Room", "Bedroom 1", "Bedroom 2", "Bedroom 3", "Total Area" }, Texts("/Key"));
            // A dimension marked with a disclaimer gets " (*)", and the total area comes last.
            Assert.Equal(new[] { "5.20m x 3.40m", "4.80m x 3.60m", "3.90m x 3.10m (*)", "3.20m x 2.90m", "2.60m x 2.20m", "96" }, Texts("/Value"));

            // Tapping any dimension row switches to imperial, 96 sq.m becoming 1033, and the
            // switch reaches every plot's type, not only the one shown.
            World.Tap("Living Room");
            Assert.Equal(new[] { "17'1\" x 11'2\"", "15'9\" x 11'10\"", "12'10\" x 10'2\" (*)", "10'6\" x 9'6\"", "8'6\" x 7'3\"", "1033" }, Texts("/Value"));
            Assert.All(Plots().Values, p => Assert.False(p.Type.IsMetric));
        }

        [Fact]
        public void PlotDetailGalleriesShowTheirPagesWithKnobsAndAMediaTapOpensItsImageOrVideoContainer()
        {
            OpenList();
            World.Tap("2");
            // The media gallery shows no knobs, while the floor plan gallery below shows three,
            // the current one 32 wide and the others 12.
            Assert.DoesNotContain(Display.Visible(), s => s.Path.Contains("MediaGallery/Knobs"));

            World.Tap("MediaGallery/Image");
            Assert.Equal("texture 800x600", At("ImageContainer/Image").Detail);
            World.Tap("ImageContainer/close");
            World.Tap("floorplan");
            Assert.Null(At("MediaGallery/Pages/ImagePage/Image"));
            Assert.Equal(new[] { 32d, 12, 12 }, Display.Visible().Where(s => s.Path.EndsWith("FloorPlanGallery/Knobs/Knob")).Select(k => Math.Round(k.Rect.width)));

            // The knob tap moves the floor plan gallery to its video page; two taps on the video
            // then open it in a video container.
            World.Tap("Knob");
            var video = At("FloorPlanGallery/Pages/VideoPage/Video");
            Assert.Contains("tour.mp4 playing", video.Detail);
            Touch.Tap(video.Centre);
            Touch.Tap(video.Centre);
            World.Wait(0.5f);
            Assert.Contains("tour.mp4 playing", At("VideoContainer/Video").Detail);
        }

        [Fact]
        public void FavouriteTogglesBackWithoutAUserEmailAndAddsThePlotToTheUsersFavourites()
        {
            OpenList();
            World.Tap("2");
            World.Tap("favourite");
            // With no user email the favourite toggle falls back to off.
            Assert.False(Showing("favourite-on"));

            // A unique email makes a new customer each run, so the favourites list starts empty.
            var email = $"buyer{Guid.NewGuid():N}@example.com";
            Assert.True(World.Await(IoC.Resolve<ICustomerService>().CreateCustomer(email, "Ann", "Lee", Api.Key1)).IsSuccessful);
            IoC.Resolve<ApplicationViewModel>().UserEmail = email;
            World.Tap("favourite");
            Assert.True(Showing("favourite-on"));

            var favourites = IoC.Resolve<IFavouritesService>();
            Task<GetCustomerFavouritesApiResult> get = null;
            // Polls for up to 10 while the list is still empty, starting a new request only when
            // none is running.
            World.Run(() =>
            {
                if (get is { IsCompleted: true } && get.Result.Favourites.Count > 0) return true;
                if (get is null or { IsCompleted: true }) get = favourites.GetCustomerFavourites(email, Api.Key1);
                return false;
            }, 10);
            // Plot 2 is id 12, the only favourite.
            Assert.Equal(new[] { 12 }, get.Result.Favourites);
        }

        [Fact]
        public void FontTesterDropdownSwitchesTheFontOfEveryTextInItsContainer()
        {
            World.WallMode(fontTester: true);
            // Each text under the tester canvas, followed by its detail, which names its font.
            string[] Panel() => Display.Visible().Where(s => s.Path.StartsWith("FontTesterCanvas/") && s.Kind == "text").Select(s => $"{s.Text} {s.Detail}").ToArray();
            const string sample = "The quick brown fox jumps over the lazy dog";
            Assert.Equal(new[] { sample + " font=Serif", "Serif font=Serif" }, Panel());
            World.Tap("Dropdown");
            Assert.Equal(new[] { "Serif", "Sans", "Mono" }, Display.Visible().Where(s => s.Path.EndsWith("Dropdown List/Item/Item Label")).Select(s => s.Text));
            World.Tap("Sans");
            Assert.Equal(new[] { sample + " font=Sans", "Sans font=Sans" }, Panel());
            World.Tap("menu-next");
            Assert.Null(World.Shown("Brochure").Detail);
        }

        [Fact]
        public void PriceShowsCurrencyAndAmountOnlyForAvailablePlotsElseTheStatusAndHelpToBuyOnlyWhenAvailable()
        {
            OpenList();
            var plots = Plots();

            // An available plot shows the currency and amount; a reserved one shows its status and
            // both currencies are empty.
            Assert.Equal(("£325,000", "£", "£"), (plots[11].PriceText, plots[11].Currency, plots[11].HelpedToBuyPriceCurrency));
            Assert.Equal(("Reserved", "", ""), (plots[13].PriceText, plots[13].Currency, plots[13].HelpedToBuyPriceCurrency));
            Assert.Equal("Coming Soon", plots[16].PriceText);
            // A zero price on an available plot reads as "-".
            plots[11].Price = 0;
            Assert.Equal("-", plots[11].PriceText);

            // Even with a help-to-buy price set, a reserved plot shows no help-to-buy line.
            plots[13].HelpedToBuyPrice = 80000;
            World.Tap("3");
            Assert.Equal(("Plot 3", "Reserved", null), (Detail("Title"), Detail("Price"), Detail("HelpToBuyPrice")));
        }

        [Fact]
        public void LocationAndFloorTextsComeFromTheNearestContainerParentsAndMakeTheSubtitle()
        {
            World.Started();
            var plots = Plots();
            var detail = IoC.Resolve<PlotDetailContainerViewModel>();
            // Assigning the plot to the detail view model and reading PlotDetail gives its
            // subtitle.
            string Subtitle(Plot plot) { detail.Plot = plot; return detail.PlotDetail; }

            // Plot 11 has no block or floor above it, so its location is empty and both floor
            // texts are "-".
            Assert.Equal(("", "-", "-"), (plots[11].Location, plots[11].ParentBuildingFloor, plots[11].ParentFloorName));
            Assert.Equal(("Block A", "1", "First Floor"), (plots[17].Location, plots[17].ParentBuildingFloor, plots[17].ParentFloorName));
            Assert.Equal("The Ashby" + Sep + "3 bedroom semi-detached house", Subtitle(plots[11]));
            // An apartment's subtitle adds location and floor name between house type and
            // description, each joined by the separator.
            Assert.Equal("Apartment A" + Sep + "Block A" + Sep + "Ground Floor" + Sep + "1 bedroom apartment", Subtitle(plots[15]));

            // Builds plot, then Block "East Wing", then floor "Second Floor", under plot 15's
            // grandparent; the location comes from the nearest block, the floor number and name
            // from the nearest floor.
            var floor = new PlotContainer { Name = "Second Floor", Type = PlotContainerTypes.BlockFloor, FloorNumber = 2, Parent = plots[15].Parent.Parent };
            var wing = new PlotContainer { Name = "East Wing", Type = PlotContainerTypes.Block, Parent = floor };
            var plot = new Plot { Parent = wing };
            Assert.Equal(("East Wing", "2", "Second Floor"), (plot.Location, plot.ParentBuildingFloor, plot.ParentFloorName));
        }

        [Fact]
        public void CustomFieldsThatDisplayCurrencyGetThePlotsCurrencyWithThousandsWhenWhole()
        {
            var plot = FromApi("[{'Id':1,'FieldValue':'1200','DisplaysCurrency':true},{'Id':2,'FieldValue':'99.50','DisplaysCurrency':true}," +
                               "{'Id':3,'FieldValue':'1200','DisplaysCurrency':false}]", "[]", "'MetricArea':''");

            // A currency field gets the plot's currency, and a whole value also gets thousand
            // separators (1200 to £1,200); 99.50 keeps its decimals, and a field without currency
            // is left as it came.
            Assert.Equal(new[] { (1, "£1,200"), (2, "£99.50"), (3, "1200") }, plot.CustomFields.Select(f => (f.CustomFieldId, f.FieldValue)));
        }

        [Fact]
        public void DimensionsAreOrderedWithATotalOfTheAreasLastAndFollowTheUnit()
        {
            const string dimensions = "[{'Name':'Lounge','MetricDimensions':'5m','ImperialDimensions':'16ft','OrderValue':2}," +
                                      "{'Name':'Bedroom','MetricDimensions':'4m','ImperialDimensions':'13ft','OrderValue':3,'Disclaimer':true}," +
                                      "{'Name':'Kitchen','MetricDimensions':'3m','ImperialDimensions':'10ft','OrderValue':1}]";
            var type = FromApi("[]", dimensions, "'MetricArea':'96','ImperialArea':'1033'").Type;

            // Dimensions are ordered by OrderValue 1, 2, 3, whatever the JSON order, and a total
            // row with the metric area and " sq.m" follows.
            Assert.Equal(new[] { "Kitchen 3m", "Lounge 5m", "Bedroom 4m (*)", "Total 96 sq.m" }, type.Dimensions.Select(d => $"{d.Description} {d.SelectedDimension}"));
            Assert.True(type.Dimensions.Last().IsTotal);
            // Turning IsMetric off switches every dimension, the total included, to imperial, and
            // Area then gives the imperial value.
            type.IsMetric = false;
            Assert.Equal(new[] { "10ft", "16ft", "13ft (*)", "1033 sq.ft" }, type.Dimensions.Select(d => d.SelectedDimension));
            Assert.Equal("1033", type.Area);
            // With an empty metric area and a null imperial one, no total row is added.
            Assert.DoesNotContain(FromApi("[]", dimensions, "'MetricArea':'','ImperialArea':null").Type.Dimensions, d => d.IsTotal);
        }

        [Fact]
        public void HeaderSortsOrderAreaByItsNumberAndFloorByStoreyCount()
        {
            OpenList();
            World.Tap("Area (sq.m)");
            Assert.Equal(new[] { "5", "7", "6", "1", "2", "3", "4" }, Numbers());

            // Floor has no header in this listing, so the sort is started through the static
            // selection handler.
            AvailabilityHeaderView.OnSelected(PlotListingPropertyType.Floor);
            World.Wait(0.5f);
            Assert.Equal(new[] { "5", "6", "7", "1", "2", "3", "4" }, Numbers());
        }

        [Fact]
        public void APlotWithoutACustomFieldHasAnEmptyCellThereAndSortsFirstByThatField()
        {
            // Removes custom field 1 from plot 11 before the list is built; that cell is then
            // empty and shows no text in the row.
            OpenList(() => Plots()[11].CustomFields.RemoveAll(f => f.CustomFieldId == 1));
            var row = new[] { "1", "The Ashby", "3 bedroom semi-detached house", "96", "£325,000" };
            Assert.Equal(row, Rows()[0].Select(c => c.Text));

            World.Tap("Price");
            // Sorting by price and then by that field keeps plot 1 on top, because a missing value
            // sorts first.
            World.Tap("Parking");
            Assert.Equal(row, Rows()[0].Select(c => c.Text));
        }

        [Fact]
        public void PlotHeaderSortsByNumberAndANonNumericNumberDoesNotStopTheSort()
        {
            // The non-numeric "2A" sorts first, and the numeric numbers still follow in order.
            OpenList(() => Plots()[12].Number = "2A");
            World.Tap("Price");
            World.Tap("Plot");
            Assert.Equal(new[] { "2A", "1", "3", "4", "5", "6", "7" }, Numbers());
        }

        [Fact]
        public void AVideoPageFinishesLoadingWhenItsFileCannotBeOpened()
        {
            OpenList();
            World.Tap("2");
            // The file does not exist; the load must still complete within the 5 allowed.
            var load = Object.FindObjectOfType<PlotDetailVideo>().LoadMedia(new CachedAsset { CachedUrl = Path.Combine(World.Data, "missing.mp4") });
            World.Run(() => load.GetAwaiter().IsCompleted, 5);
        }

        [Fact]
        public void AnImagePageDestroyedWhileItsTextureLoadsShowsAndKeepsNoNewTexture()
        {
            OpenList();
            World.Tap("2");
            var page = Object.FindObjectOfType<PlotDetailImage>();
            var images = page.GetComponentsInChildren<RawImage>();
            // The page is destroyed right after its load starts; once the load completes, none of
            // its raw images may hold a texture.
            var load = page.LoadMedia(new CachedAsset { CachedUrl = Directory.GetFiles(World.Data, "*.png", SearchOption.AllDirectories)[0] });
            Object.DestroyImmediate(page.gameObject);
            World.Run(() => load.GetAwaiter().IsCompleted, 5);
            Assert.All(images, i => Assert.True(i.texture == null));
        }

        [Fact]
        public void AvailabilityListFollowsTheFilter()
        {
            OpenList();
            var filter = IoC.Resolve<FilterViewModel>();
            // A bedroom minimum of 3 leaves plots 1 to 4 in the list.
            filter.StartUpdating();
            filter.SelectedBedroomMin = 3;
            World.Wait(1.5f);

            Assert.Equal(new[] { "1", "2", "3", "4" }, Numbers());
        }

        [Fact]
        public void AvailabilityViewModelAnnouncesTheListingSettingsItLoads()
        {
            World.Started();
            var vm = IoC.Resolve<AvailabilityContainerViewModel>();
            var changed = new List<string>();
            vm.PropertyChanged += (_, name) => changed.Add(name);
            // Init returns a UniTask, which the helper below wraps in a Task so the world can
            // block on it.
            World.Await(Await(vm.Init()));

            Assert.Contains(nameof(vm.PlotListingSettingsList), changed);
            Assert.NotEmpty(vm.PlotListingSettingsList);
        }

        private static async Task<bool> Await(Cysharp.Threading.Tasks.UniTask task) { await task; return true; }

        [Fact]
        public void UnitSetBeforeTheDimensionsReachesThem()
        {
            // IsMetric is set before Dimensions in the initializer, yet the dimension must still
            // report its imperial value.
            var type = new PlotType { IsMetric = false, Dimensions = new List<Dimension> { new() { MetricDimensions = "5m", ImperalDimensions = "16ft" } } };

            Assert.Equal("16ft", type.Dimensions[0].SelectedDimension);
        }

        [Fact]
        public void CloneKeepsTheInteractiveFlagAndMissingRegions()
        {
            // The clone keeps the interactive flag, and regions that were never set stay null.
            var clone = new PlotAsset { Name = "Site", IsInteractive = true }.Clone();

            Assert.Equal(("Site", true, null), (clone.Name, clone.IsInteractive, clone.Regions));
        }

        [Fact]
        public void AllSubPlotsOfAContainerWithoutSubContainersAreItsOwnPlots()
        {
            var plot = new Plot();

            // A container with no sub-containers returns just its own plots.
            Assert.Equal(new[] { plot }, new PlotContainer { SubPlots = new List<Plot> { plot } }.AllSubPlots());
        }
    }
}
