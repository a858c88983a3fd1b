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
            var apiModel = new LocalArea();
            apiModel.Style = input.BingMapStyle;
            apiModel.CenterLatitude = double.Parse(input.Latitude, CultureInfo.InvariantCulture);
            apiModel.CenterLongitude = double.Parse(input.Longitude, CultureInfo.InvariantCulture);
            apiModel.ZoomLevel = input.ZoomLevel;

            apiModel.Categories = input.LocalAreaCategories.ConvertAll(LocalAreaCategoryConverter);
            apiModel.PoiList = input.POIs.ConvertAll(PoiConverter);

            return apiModel;
        }

        static PointOfInterest PoiConverter(PoiApiResultModel input)
        {
            var viewModel = new PointOfInterest();
            viewModel.Name = input.Name;

            var basicGeoposition = new BasicGeoposition
            { Latitude = double.Parse(input.Latitude, CultureInfo.InvariantCulture), Longitude = double.Parse(input.Longitude, CultureInfo.InvariantCulture) };

            viewModel.Location = new PortablePoint(basicGeoposition.Latitude, basicGeoposition.Longitude);
            viewModel.AnchorPortablePoint = new PortablePoint(0.5, 1);

            viewModel.Address = input.Address;
            viewModel.CategoryId = input.CategoryId.ToString();
            viewModel.DevelopmentDistanceList = new List<DevelopmentDistanceData>();
            return viewModel;
        }

        static LocalAreaCategory LocalAreaCategoryConverter(LocalAreaCategoryApiResultModel input)
        {
            return new LocalAreaCategory()
            { Color = (input.Color ?? ""), Name = input.Name, Id = input.Id, IsEnabled = true };
        }
    }
}
