/*
 * Holds the per-file state of one asset download: the cached asset it comes from, the target
 * folder, the expected size and the bytes received so far. The API client fills in the size and
 * the received bytes while it fetches sizes and downloads the file.
 */
using System.IO;
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.Utilities.Download
{
    public class DownloadItem
    {
        public long DownloadedBytes;

        public string FileName => Path.GetFileName(cachedAsset.DownloadUrl);
        public CachedAsset cachedAsset { get; }

        public string path { get; set; }

        public long Size { get; set; }

        public DownloadItem(CachedAsset cachedAsset, string path, long size = 0)
        {
            Size = size;
            this.cachedAsset = cachedAsset;
            this.path = path;
            DownloadedBytes = 0;
        }
    }
}
