/*
 * API shape of a plot type shared by plots: bed count, assets, room dimensions, area strings,
 * disclaimer text and a print PDF address.
 */
using System.Collections.Generic;

namespace BraviLor.Scripts.Models.ApiModel
{
    public class PlotTypeApiResultModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int DevelopmentId { get; set; }
        public short NumberOfBeds { get; set; }
        public List<AssetApiResultModel> Assets { get; set; }
        public List<DimensionApiResultModel> Dimensions { get; set; }
        /// <summary>
        /// Areas are kept as text rather than numbers, in metric, imperial, internal and external
        /// forms.
        /// </summary>
        public string MetricArea { get; set; }
        public string Description { get; set; }
        public string ImperialArea { get; set; }
        public string DisclaimerText { get; set; }
        public string InternalMetricArea { get; set; }
        public string ExternalMetricArea { get; set; }
        public string PrintPdfURI { get; set; }
    }
}
