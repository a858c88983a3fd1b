/*
 * API shape of one room dimension of a plot type, carrying metric and imperial text, a nullable
 * disclaimer flag and a short sort value.
 */
namespace BraviLor.Scripts.Models.ApiModel
{
    public class DimensionApiResultModel
    {
        public int Id { get; set; }
        public int PlotTypeId { get; set; }
        public string Name { get; set; }
        public string MetricDimensions { get; set; }
        public string ImperialDimensions { get; set; }
        public bool? Disclaimer { get; set; }
        public short OrderValue { get; set; }
    }
}
