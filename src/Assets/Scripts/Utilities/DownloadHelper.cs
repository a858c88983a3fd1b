/*
 * Helpers for the asset download queue, all keyed by the local path built from the asset URL's
 * last segment. FilterDownloadQueue merges queue items that share a file name onto one path. It
 * then keeps one item per file that is not yet on disk. IsDownloadedOrNull decides both this
 * filtering and FillInCachedUrl, which points an asset at its local copy once that file exists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Cysharp.Threading.Tasks;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities.Download;
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class DownloadHelper
    {
        public static async UniTask<HttpResponseMessage> DownloadFileToPath(
            HttpClient httpClient,
            string url,
            string path,
            System.IProgress<long> progress,
            System.Threading.CancellationToken cancellationToken
        )
        {
            // FileMode.Create truncates any earlier partial file. `await using` keeps the stream
            // open until DownloadAsync finishes, then closes it.
            await using var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            return await httpClient.DownloadAsync(url, file, progress, cancellationToken);
        }

        public static string GetDownloadPath(this CachedAsset asset, string path)
        {
            // The file name is taken from the URL's last segment. A URL ending in '/' gives an
            // empty name, and the method returns null.
            var fileName = Path.GetFileName(asset.DownloadUrl);
            return string.IsNullOrEmpty(fileName) ? null : $"{path}/{fileName}";
        }

        public static List<DownloadItem> FilterDownloadQueue(this List<DownloadItem> downloadItems)
        {
            // GroupBy keeps groups in the order each file name first appears.
            var groupedItems = downloadItems.GroupBy(item => item.FileName).ToList();

            foreach (var group in groupedItems)
            {
                if (group.Count() < 2) // Not interested in groups of one
                    continue;
                // This mutates the caller's items: every item in the group takes the first item's
                // path. Example: A(p1) and B(p2) with the same FileName both end up with p1.
                foreach (var groupedItem in group)
                {
                    groupedItem.path = group.First().path;
                }
            }

            // One item survives per file name, and it is dropped if its file already exists or it
            // has no usable download path.
            return groupedItems.Select(group => group.First()).Where(item => !item.IsDownloadedOrNull()).ToList();
        }

        public static bool IsDownloadedOrNull(this DownloadItem downloadItem)
        {
            return downloadItem.cachedAsset.IsDownloadedOrNull(downloadItem.path);
        }

        public static bool IsDownloadedOrNull(this CachedAsset asset, string path)
        {
            var actualPath = asset.GetDownloadPath(path);
            // A URL with no file name counts as "done", so it never gets queued.
            return string.IsNullOrWhiteSpace(actualPath) || File.Exists(actualPath);
        }

        public static void FillInCachedUrls(this List<DownloadItem> downloadItems)
        {
            foreach (var downloadItem in downloadItems)
            {
                downloadItem.cachedAsset.FillInCachedUrl(downloadItem.path);
            }
        }

        public static void FillInCachedUrl(this CachedAsset asset, string path)
        {
            // When GetDownloadPath is null this check passes and CachedUrl is set to null.
            if (asset.IsDownloadedOrNull(path))
                asset.CachedUrl = asset.GetDownloadPath(path);
        }
    }
}
