/*
 * API shape of one plot, carrying its type, price and help-to-buy amounts with their own currency
 * strings, status id, storey, two asset lists and custom fields.
 */
using System.Collections.Generic;
using BraviLor.Scripts.Utilities;

namespace BraviLor.Scripts.Models.ApiModel
{
    public class PlotApiResultModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public short Storey { get; set; }
        public int PlotStatusId { get; set; }
        public string Description { get; set; }
        public int Price { get; set; }
        public string Currency { get; set; }
        public string PlotNumber { get; set; }
        /// <summary>
        /// LightId arrives as a single string, while the app-side Plot keeps a list of integers.
        /// </summary>
        public string LightId { get; set; }
        public int HelpedToBuy { get; set; }
        public string HelpedToBuyCurrency { get; set; }
        public List<AssetApiResultModel> PlotSpecificAssets { get; set; }
        public List<AssetApiResultModel> PlotReferenceAssets { get; set; }
        public PlotTypeApiResultModel PlotType { get; set; }
        public List<PlotFieldApiResultModel> CustomFields { get; set; }
    }
}
