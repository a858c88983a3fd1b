/*
 * Converts the API local-area result into the app's LocalArea. The coordinate strings are parsed
 * to doubles, and categories and points of interest are mapped one to one in order, with each
 * point starting with an empty distance list. Only the BingMapStyle value becomes the style.
 */
using System.Collections.Generic;
using System.Globalization;
using BraviLor.Scripts.Client;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.App;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.LocalArea;
using BraviLor.Scripts.Models.Property;
using UnityEngine.Networking;
using PlotType = BraviLor.Scripts.Models.Property.PlotType;

namespace BraviLor.Scripts.Models.LocalArea
{
    public static class LocalAreaApiExtension
    {
        public static LocalArea FromApi(this LocalAreaApiResultModel input)
        {
            var localArea = new LocalArea();
            localArea.Style = input.BingMapStyle;
            // Invariant culture makes a dot the decimal mark whatever the device locale, so "51.5"
            // parses the same everywhere; a null string throws.
            localArea.CenterLatitude = double.Parse(input.Latitude, CultureInfo.InvariantCulture);
            localArea.CenterLongitude = double.Parse(input.Longitude, CultureInfo.InvariantCulture);
            localArea.ZoomLevel = input.ZoomLevel;

            localArea.Categories = input.LocalAreaCategories.ConvertAll(LocalAreaCategoryConverter);
            localArea.PoiList = input.POIs.ConvertAll(PoiConverter);

            return localArea;
        }

        static PointOfInterest PoiConverter(PoiApiResultModel input)
        {
            var pointOfInterest = new PointOfInterest();
            pointOfInterest.Name = input.Name;

            var basicGeoposition = new BasicGeoposition
            { Latitude = double.Parse(input.Latitude, CultureInfo.InvariantCulture), Longitude = double.Parse(input.Longitude, CultureInfo.InvariantCulture) };

            // The point stores latitude in x and longitude in y.
            pointOfInterest.Location = new PortablePoint(basicGeoposition.Latitude, basicGeoposition.Longitude);
            // Every point gets the same anchor, (0.5, 1).
            pointOfInterest.AnchorPortablePoint = new PortablePoint(0.5, 1);

            pointOfInterest.Address = input.Address;
            // The integer id is stored as text, e.g. 7 becomes "7".
            pointOfInterest.CategoryId = input.CategoryId.ToString();
            pointOfInterest.DevelopmentDistanceList = new List<DevelopmentDistanceData>();
            return pointOfInterest;
        }

        static LocalAreaCategory LocalAreaCategoryConverter(LocalAreaCategoryApiResultModel input)
        {
            // A null colour becomes an empty string, and every category starts enabled.
            return new LocalAreaCategory()
            { Color = (input.Color ?? ""), Name = input.Name, Id = input.Id, IsEnabled = true };
        }
    }
}
