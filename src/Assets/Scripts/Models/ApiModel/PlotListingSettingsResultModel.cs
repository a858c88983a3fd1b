/*
 * Holds the API shape of one plot listing setting. CustomPlotFieldId is nullable, so a setting may
 * have no custom field.
 */
namespace BraviLor.Scripts.Models.ApiModel
{
    public class PlotListingSettingsResultModel
    {
        public int Id { get; set; }
        public PlotListingPropertyType PropertyType { get; set; }
        public int? CustomPlotFieldId { get; set; }
        public int Percentage { get; set; }
        public int Order { get; set; }
        public int DevelopmentId { get; set; }
        public string DisplayName { get; set; }
    }
}
