/*
 * One entry of the plot listing settings: a property type, an integer percentage, an order, a
 * display name, an id and an optional custom field id.
 */
using BraviLor.Scripts.Models.ApiModel;

namespace BraviLor.Scripts.Models.App
{
    public class PlotListingSettings
    {
        public PlotListingPropertyType PropertyType { get; set; }
        public int Percentage { get; set; }
        public int Order { get; set; }
        public string DisplayName { get; set; }
        public int Id { get; set; }
        public int? CustomFieldId { get; set; }
    }
}
