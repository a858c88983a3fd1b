/*
 * App-side map setup: parsed centre coordinates, zoom, style, and the category and
 * point-of-interest lists built by the API converter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraviLor.Scripts.Models.LocalArea
{
    public class LocalArea
    {
        public double CenterLatitude { get; set; }
        public double CenterLongitude { get; set; }
        public double ZoomLevel { get; set; }
        public string Style { get; set; }
        public List<LocalAreaCategory> Categories { get; set; }
        public List<PointOfInterest> PoiList { get; set; }
    }
}
