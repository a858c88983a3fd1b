using BraviLor.Scripts.Models.Property;
using System.Collections.Generic;

namespace BraviLor.Scripts.Models.ApiModel
{
    public class GalleryApiResultModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public EnmGalleryPresentationMode PresentationMode { get; set; }
        public List<AssetApiResultModel> Assets { get; set; }
    }
    public static class GalleryApiResultModelExtension
    {
        public static Gallery FromApi(this GalleryApiResultModel input)
        {
            var apiModel = new Gallery();
            apiModel.Id = input.Id;
            apiModel.Name = input.Name;
            apiModel.PresentationMode = (GalleryPresentationMode)input.PresentationMode;
            apiModel.Assets = input.Assets.ConvertAll(AssetApiResultToGalleryAsset);
            return apiModel;
        }
        static NavigationItem AssetApiResultToGalleryAsset(AssetApiResultModel input)
        {
            var apiModel = new NavigationItem
            {
                Type = NavigationItemType.Asset,
                Id = input.AssetId,
                Order = input.Order,
                Name = input.Name,
                Asset = new CachedAsset()
                {
                    DownloadUrl = input.FileUrl
                },
            };
            return apiModel;
        }
    }
}
