/*
 * Models a group of developments as parsed from the startup response: the map position and style
 * for the group, plus one entry per child development with its location and its price and bedroom
 * ranges.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraviLor.Scripts.Models
{
    public class DevelopmentGroupInfo
    {
        public MultipleDevelopmentMapProperties MultipleDevelopmentMapProperties { get; set; }
        public List<ChildDevelopmentInfo> SubDevelopments { get; set; }
        public MultipleDevelopmentStyle Style { get; set; }
    }


    /// <summary>
    /// Filled from the group map object in the startup response, where the zoom level is read as an
    /// integer.
    /// </summary>
    public class MultipleDevelopmentMapProperties
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double ZoomLevel { get; set; }
        public string MapStyle { get; set; }
    }

    /// <summary>
    /// Inherits name, id, registration key and lock status, so a child can be passed to any service
    /// that takes a DevelopmentInfo.
    /// </summary>
    public class ChildDevelopmentInfo : DevelopmentInfo
    {
        public string KeyFeatures { get; set; }
        public string ImageUrl { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DevelopmentPriceBedroomDetail HouseDetails { get; set; }
        public DevelopmentPriceBedroomDetail ApartmentDetails { get; set; }
    }

    /// <summary>
    /// The startup parser fills each colour from a hex string; the logo and video are kept as plain
    /// strings.
    /// </summary>
    public class MultipleDevelopmentStyle
    {
        public Color MainColour { get; set; }
        public Color SecondaryColour { get; set; }
        public Color TextColour { get; set; }
        public Color SecondaryTextColour { get; set; }
        public Color SliderColour { get; set; }
        public Color MarkerColour { get; set; }
        public string LogoUrl { get; set; }
        public string Video { get; set; }
        public string VideoCachedUrl { get; set; }
    }

    /// <summary>
    /// When the source object is empty, the parser keeps the defaults: DoesExist false and all four
    /// numbers zero.
    /// </summary>
    public class DevelopmentPriceBedroomDetail
    {
        public bool DoesExist { get; set; }
        public int MinBedroomNumber { get; set; }
        public int MaxBedroomNumber { get; set; }
        public int MinPrice { get; set; }
        public int MaxPrice { get; set; }
    }
}
