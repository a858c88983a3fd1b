/*
 * API shape of the local-area map: map styles, a centre given as latitude and longitude strings,
 * an integer zoom, and lists of categories and points of interest.
 */
using System.Collections.Generic;

namespace BraviLor.Scripts.Models.ApiModel
{
    public class LocalAreaApiResultModel
    {
        public string BingMapStyle { get; set; }
        public string GoogleMapStyle { get; set; }
        public string Style { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int ZoomLevel { get; set; }
        public List<LocalAreaCategoryApiResultModel> LocalAreaCategories { get; set; }
        public List<PoiApiResultModel> POIs { get; set; }
    }
}
