/*
 * Runs a batch of asset downloads with retries and reports one combined progress. TryDownload
 * calls Download repeatedly. Download authenticates, fetches sizes and sorts the queue, then
 * starts every item at once while a semaphore limits how many transfers run together. The fields
 * hold the state of the current run (queue, total bytes, semaphore and progress sink) and the
 * progress callbacks read them, so overlapping runs on one manager would share them. Failed items
 * are retried after a visible countdown until the attempt limit is spent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace BraviLor.Scripts.Utilities.Download
{
    public interface IDownloadManager
    {
        UniTask<bool> TryDownload(List<DownloadItem> downloadItems, IProgress<DownloadStatus> progress,
            int maxAttempts, int attemptIntervalSeconds, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Snapshot of download progress for the listener. Because it is a struct, each Report receives
    /// its own copy, so changing a status after reporting it does not alter what was sent.
    /// </summary>
    public struct DownloadStatus
    {
        public float Progress;
        public string MessageDescription { get; set; }

        public long DownloadedBytes;
        public long TotalDownloadBytes;

        public string Message;

        public void Deconstruct(out string message, out string description, out float progress,
            out long downloadedBytes,
            out long totalBytes)
        {
            message = Message;
            description = MessageDescription;
            progress = Progress;
            downloadedBytes = DownloadedBytes;
            totalBytes = TotalDownloadBytes;
        }
    }

    public class DownloadManager : IDownloadManager
    {
        private readonly IApiClient _apiClient;

        private SemaphoreSlim _semaphore;
        private List<DownloadItem> _downloadQueue;
        private long _downloadQueueSize;
        private IProgress<DownloadStatus> _progress;
        private CancellationTokenSource _cancellationTokenSource;
        
        public DownloadManager(IApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        /// <summary>
        /// An empty list succeeds at once. A null from Download means authentication or the size
        /// lookup failed, and the method ends without a retry. Attempts are counted after the first
        /// run, so maxAttempts 2 allows up to three runs: after runs one and two the checks 0&gt;=2
        /// and 1&gt;=2 fail and a countdown follows, and after run three 2&gt;=2 breaks the loop.
        /// </summary>
        public async UniTask<bool> TryDownload(List<DownloadItem> downloadItems, IProgress<DownloadStatus> progress,
            int maxAttempts, int attemptIntervalSeconds,
            CancellationToken cancellationToken)
        {
            if (downloadItems.Count < 1)
                return true;

            _progress = progress;

            var attempt = 0;
            while (true) 
            {
                var failedDownloads = await Download(downloadItems, cancellationToken);
                if (failedDownloads == null)
                    return false;
                if (!failedDownloads.Any())
                    return true;

                // Cancelling the token during this wait or the countdown throws out of TryDownload
                // instead of returning false.
                await UniTask.Delay(TimeSpan.FromSeconds(1),
                    cancellationToken: cancellationToken);
                if (attempt >= maxAttempts)
                    break;

                var status = GetStatusProgress();
                for (var seconds = attemptIntervalSeconds; seconds > 0; seconds--)
                {
                    status.Message = $"Download failed. Re-attempting in {seconds} seconds...";
                    _progress.Report(status);
                    Debug.LogWarning(status.Message);

                    await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: cancellationToken);
                }

                downloadItems = DownloadHelper.FilterDownloadQueue(downloadItems);
                attempt++;
            }

            var failedStatus = new DownloadStatus
            {
                Message = "Download failed.",
                MessageDescription = "Could not finish downloading.\nPlease re-launch the app to try again."
            };

            _progress.Report(failedStatus);

            return false;
        }

        /// <summary>
        /// Sends off the download for the asset to be downloaded, saved to the given 'path'.
        /// </summary>
        /// <param name="downloadItems">The asset to download</param>
        /// <returns>The failed downloads</returns>
        private async UniTask<IEnumerable<DownloadResult>> Download(List<DownloadItem> downloadItems,
            CancellationToken cancellationToken)
        {
            _downloadQueue = await PreDownloadProcess(downloadItems, cancellationToken);
            if (_downloadQueue == null)
                return null;

            // ApiClient's constructor sets this process-wide limit to 20, so at most that many
            // transfers hold a slot at a time.
            var maxConcurrent = ServicePointManager.DefaultConnectionLimit;
            _semaphore = new SemaphoreSlim(maxConcurrent, maxConcurrent);

            // All tasks are created immediately and each one waits on the semaphore inside
            // DownloadAsset, so the first items of the sorted queue, the largest, take the free
            // slots at once.
            var tasks = _downloadQueue.Select((download) => DownloadAsset(download, cancellationToken)).ToArray();

            try
            {
                var results = await Task.WhenAll(tasks);

                // A result counts as failed here only when it carries an exception; DownloadAsset
                // in this class records every exception it catches that way.
                return results.Where(result => result.Exception != null);
            }
            catch (Exception e)
            {
                Debug.Log(e);
                // If WhenAll itself throws, every input item is reported as failed with that
                // exception, so the retry loop treats the whole batch as unfinished.
                return downloadItems.ConvertAll((a) => new DownloadResult
                {
                    IsCompleted = false,
                    StatusCode = default,
                    Exception = e,
                });
            }
            finally
            {
                _semaphore.Dispose();
            }
        }

        private async UniTask<List<DownloadItem>> PreDownloadProcess(List<DownloadItem> downloadItems,
            CancellationToken cancellationToken)
        {
            var status = new DownloadStatus
            {
                Progress = 0,
                DownloadedBytes = 0,
                TotalDownloadBytes = 0,
                Message = "Preparing to download...",
                MessageDescription = string.Empty
            };
            _progress.Report(status);

            var authenticated = await TryAuthenticate();
            if (!authenticated)
            {
                status.Message = "Download failed.";
                status.MessageDescription = "Authentication failed with the server.\nPlease check your credentials.";
                Debug.LogWarning(status.MessageDescription);

                _progress.Report(status);
                return null;
            }

            var items = await _apiClient.GetAssetSizes(downloadItems, cancellationToken);
            if (items == null)
            {
                status.Message = "Download failed.";
                status.MessageDescription = "Could not retrieve asset size data from the server.";
                Debug.LogWarning(status.MessageDescription);

                _progress.Report(status);
                return null;
            }


            // The total bytes come from the sizes just filled in and become the denominator for
            // GetStatusProgress.
            _downloadQueueSize = downloadItems.Sum(item => item.Size);
            // Sorting largest first lets the biggest files take the first free slots.
            items.Sort((lhs, rhs) => rhs.Size.CompareTo(lhs.Size));

            return items;
        }

        private async Task<DownloadResult> DownloadAsset(DownloadItem downloadItem,
            CancellationToken cancellationToken)
        {
            // The wait sits outside the try so that a cancelled wait never releases a slot it did
            // not take.
            await _semaphore.WaitAsync(cancellationToken);
            var result = new DownloadResult
            {
                IsCompleted = false,
                StatusCode = default,
                Exception = null
            };

            try
            {
                // Each byte report from any item recomputes the progress of the whole queue.
                var itemProgress = new Progress<DownloadItem>(_ => OnDownloadProgress());
                result = await _apiClient.DownloadAsset(downloadItem, itemProgress, cancellationToken);
                return result;
            }
            catch (Exception e)
            {
                result.Exception = e;
                Debug.LogWarning($"Failed to download asset with the filename: {downloadItem.FileName}\n{e}");
                return result;
            }
            finally
            {
                _semaphore.Release();
            }
        }
        

        private async Task<bool> TryAuthenticate()
        {
            // Three attempts, one second apart.
            return await _apiClient.Authenticate(3, 1);
        }

        private void OnDownloadProgress()
        {
            var status = GetStatusProgress();
            _progress.Report(status);
        }

        /// <summary>
        /// Progress is the ratio of bytes received across the queue to the total queue size,
        /// clamped to 0..1; 30,000,000 of 120,000,000 bytes gives 0.25. The message fields stay
        /// unset for the caller to fill.
        /// </summary>
        private DownloadStatus GetStatusProgress()
        {
            var downloadedSize = _downloadQueue.Sum(item => item.DownloadedBytes);
            var ratio = (decimal)downloadedSize / _downloadQueueSize;
            var status = new DownloadStatus
            {
                Progress = Mathf.Clamp01((float)ratio),
                DownloadedBytes = downloadedSize,
                TotalDownloadBytes = _downloadQueueSize
            };
            return status;
        }
    }
}
