/*
 * Converts an API gallery into the app's Gallery, turning each asset record into an Asset-type
 * NavigationItem whose CachedAsset carries only the download URL.
 */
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
            var gallery = new Gallery();
            gallery.Id = input.Id;
            gallery.Name = input.Name;
            // The cast maps enum members by their underlying number, so the two presentation enums
            // must keep matching values.
            gallery.PresentationMode = (GalleryPresentationMode)input.PresentationMode;
            // ConvertAll builds a new list in the same order; a null Assets list throws here.
            gallery.Assets = input.Assets.ConvertAll(AssetApiResultToGalleryAsset);
            return gallery;
        }
        static NavigationItem AssetApiResultToGalleryAsset(AssetApiResultModel input)
        {
            // Unlike the menu converter, the file name is kept with its extension and no Parent is
            // set.
            var navigationItem = new NavigationItem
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
            return navigationItem;
        }
    }
}
