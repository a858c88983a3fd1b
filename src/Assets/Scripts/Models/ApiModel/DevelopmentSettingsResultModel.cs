/*
 * Receives development settings from the API and, through the FromAPI extension, copies them into
 * the app-side DevelopmentSettings model.
 */
using BraviLor.Scripts.Models.App;

namespace BraviLor.Scripts.Models.ApiModel
{
    public class DevelopmentSettingsResultModel
    {
        public string Currency { get; set; }
        public bool DoesAvailabilityListOpensPlotDetail { get; set; }
        public bool IsDefaultLocalAreaToggleStatusOn { get; set; }
    }

    public static class DevelopmentSettingsResultModelExtension
    {
        /// <summary>
        /// Builds a new DevelopmentSettings on each call, renaming the availability-list flag to
        /// ShouldAvailabilityListsOpenPlotDetail; a null model throws on the first read.
        /// </summary>
        public static DevelopmentSettings FromAPI(this DevelopmentSettingsResultModel model)
        {
            var settings = new DevelopmentSettings();
            settings.Currency = model.Currency;
            settings.ShouldAvailabilityListsOpenPlotDetail = model.DoesAvailabilityListOpensPlotDetail;
            settings.IsDefaultLocalAreaToggleStatusOn = model.IsDefaultLocalAreaToggleStatusOn;
            return settings;
        }
    }

}
