/*
 * Three URLs for one asset: its download, its local cached copy and its thumbnail.
 */
namespace BraviLor.Scripts.Models
{
    public class CachedAsset
    {
        public string DownloadUrl;
        public string CachedUrl;
        public string ThumbnailUrl;
    }
}
