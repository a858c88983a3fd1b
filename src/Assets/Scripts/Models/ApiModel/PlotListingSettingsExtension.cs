/*
 * Copies an API plot listing setting field by field into a PlotListingSettings. CustomPlotFieldId
 * is passed through as CustomFieldId, and DevelopmentId is not copied.
 */
using BraviLor.Scripts.Models.App;

namespace BraviLor.Scripts.Models.ApiModel
{
    public static class PlotListingSettingsExtension
    {
        public static PlotListingSettings FromApi(this PlotListingSettingsResultModel model)
        {
            PlotListingSettings settings = new PlotListingSettings();
            settings.DisplayName = model.DisplayName;
            settings.Percentage = model.Percentage;
            settings.Order = model.Order;
            settings.PropertyType = model.PropertyType;
            settings.Id = model.Id;
            settings.CustomFieldId = model.CustomPlotFieldId;
            return settings;
        }
    }
}
