/*
 * Wraps one shared HttpClient for calls to the configured API. It authenticates the active
 * development, makes plain GET and POST requests, asks the server for asset file sizes and
 * downloads asset files to disk. Request and Post first refresh the Registration-Key header from
 * the application view model's active development, so the same client follows whichever
 * development is active at call time. DownloadAsset writes through a temporary file and reports
 * byte progress back through the given DownloadItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.ViewModels;
using UnityEngine;

namespace BraviLor.Scripts.Utilities.Download
{
    public interface IApiClient
    {
        UniTask<bool> Authenticate(int attempts, float intervalSeconds);
        UniTask<string> Request(string requestUri);
        UniTask<HttpResponseMessage> Post(string requestUri, StringContent content);
        UniTask<List<DownloadItem>> GetAssetSizes(List<DownloadItem> downloadItems,
            System.Threading.CancellationToken cancellationToken);
        UniTask<DownloadResult> DownloadAsset(DownloadItem downloadItem, IProgress<DownloadItem> progress,
            System.Threading.CancellationToken cancellationToken);
    }

    public class ApiClient : IApiClient
    {
        private readonly ApplicationViewModel _appViewModel;
        private readonly HttpClient _httpClient;
        private readonly SettingsService _settingsService;

        public ApiClient(ApplicationViewModel appViewModel, SettingsService settingsService)
        {
            _appViewModel = appViewModel;
            _settingsService = settingsService;

            // These are process-wide ServicePointManager settings, not per-client ones;
            // DownloadManager reads DefaultConnectionLimit to decide how many downloads run at
            // once. DNS results are refreshed every 120,000 ms.
            ServicePointManager.DefaultConnectionLimit = 20;
            ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(2).TotalMilliseconds;

            _httpClient = new HttpClient();
        }

        /// <summary>
        /// Tries up to 'attempts' times and waits intervalSeconds after each failed try, the last
        /// one included, before returning false. With 3 and 1 that is at most three posts and about
        /// three seconds of waiting. Exceptions thrown by Post are not caught here.
        /// </summary>
        public async UniTask<bool> Authenticate(int attempts, float intervalSeconds)
        {
            var devInfo = _appViewModel.ActiveDevelopmentInfo;
            var info = new
            {
                DevelopmentId = devInfo.Id,
                DevelopmentRegistrationKey = devInfo.RegistrationKey,
            };
            var body = JsonConvert.SerializeObject(info);
            for (var attempt = 0; attempt < attempts; attempt++)
            {
                var content = new StringContent(body, Encoding.UTF8, "application/json");
                Debug.Log("Authenticating with the server: (Attempt " + (attempt + 1) + " of " + attempts + ".)");
                var response = await Post(Constants.Routes.Authenticate, content);
                if (response.IsSuccessStatusCode)
                {
                    Debug.Log("Authenticated with the server.");
                    return true;
                }

                await UniTask.Delay(TimeSpan.FromSeconds(intervalSeconds));
            }

            return false;
        }

        public async UniTask<string> Request(string requestUri)
        {
            UpdateHeaders();
            var requestUrl = _settingsService.AppSettings.ApiUrl + requestUri;
            return await _httpClient.GetStringAsync(requestUrl);
        }

        public async UniTask<HttpResponseMessage> Post(string requestUri, StringContent content)
        {
            UpdateHeaders();
            var requestUrl = _settingsService.AppSettings.ApiUrl + requestUri;
            return await _httpClient.PostAsync(requestUrl, content);
        }

        /// <summary>
        /// Posts the list of file names to the sizes route for the active development and expects
        /// back a JSON object that maps each file name to its size in bytes. Items are updated in
        /// place and the same list is returned; a name missing from the reply keeps its previous
        /// Size. Returns null on an error status or a null parse so that callers can stop.
        /// </summary>
        public async UniTask<List<DownloadItem>> GetAssetSizes(List<DownloadItem> downloadItems,
            System.Threading.CancellationToken cancellationToken)
        {
            var assetUrls = downloadItems.Select(asset => asset.FileName).ToList();
            var requestedAssets = JsonConvert.SerializeObject(assetUrls);
            var content = new StringContent(requestedAssets, Encoding.UTF8, "application/json");
            var devInfo = _appViewModel.ActiveDevelopmentInfo;
            var requestUri = $"{Constants.Routes.GetAssetSizes}/{devInfo.Id}";
            var response = await Post(requestUri, content);

            if (!response.IsSuccessStatusCode)
            {
                Debug.Log($"Could not retrieve asset sizes: {response.StatusCode}");
                return null;
            }

            var responseContent = await response.Content.ReadAsStringAsync();
            var parsed = JsonConvert.DeserializeObject<Dictionary<string, long>>(responseContent);
            if (parsed == null)
            {
                Debug.Log("Could not read asset size info");
                return null;
            }

            foreach (var downloadItem in downloadItems)
            {
                if (!parsed.TryGetValue(downloadItem.FileName, out var size))
                    continue;
                downloadItem.Size = size;
            }


            return downloadItems;
        }

        public async UniTask<DownloadResult> DownloadAsset(DownloadItem downloadItem, IProgress<DownloadItem> progress,
            System.Threading.CancellationToken cancellationToken)
        {
            var downloadResult = new DownloadResult
            {
                IsCompleted = false,
                StatusCode = default,
                Exception = null,
            };

            if (cancellationToken.IsCancellationRequested)
                return downloadResult;

            var cachedAsset = downloadItem.cachedAsset;
            // Only the last path segment of the asset's URL is used; "a/b/model.bundle" gives
            // "model.bundle", which is then fetched from the API's assets route.
            var fileName = System.IO.Path.GetFileName(cachedAsset.DownloadUrl);
            var downloadUrl = _settingsService.AppSettings.ApiUrl + Constants.Routes.Assets + "/" + fileName;

            if (string.IsNullOrWhiteSpace(fileName))
            {
                Debug.Log("DownloadAsset: Empty File Name! \n URL: " + cachedAsset.DownloadUrl);
                return downloadResult;
            }

            var path = downloadItem.path + "/" + fileName;
            var tempPath = path + ".temp";
            // Each byte count from the transfer is stored on the item before the item itself is
            // reported, so listeners read the running total from DownloadedBytes.
            var downloadProgress = new Progress<long>(bytes =>
            {
                downloadItem.DownloadedBytes = bytes;
                progress.Report(downloadItem);
            });
            Debug.Log("Downloading: " + downloadUrl);

            var download =
                await DownloadHelper.DownloadFileToPath(_httpClient, downloadUrl, tempPath, downloadProgress,
                    cancellationToken);

            downloadResult.StatusCode = download.StatusCode;


            // A download that succeeded but was cancelled in the meantime is still treated as
            // incomplete, and its temporary file is not moved.
            var downloadSuccess = download?.IsSuccessStatusCode == true && !cancellationToken.IsCancellationRequested;
            if (!downloadSuccess)
                return downloadResult;

            // The file takes its final name only after a full transfer, so a partial download
            // never appears at 'path'; File.Move throws if a file already exists there.
            System.IO.File.Move(tempPath, path);
            downloadResult.IsCompleted = true;

            return downloadResult;
        }

        /// <summary>
        /// The header is removed before it is added because Add on the header collection appends
        /// another value rather than replacing the existing one.
        /// </summary>
        private void UpdateHeaders()
        {
            var devInfo = _appViewModel.ActiveDevelopmentInfo;

            _httpClient.DefaultRequestHeaders.Remove("Registration-Key");
            _httpClient.DefaultRequestHeaders.Add("Registration-Key", devInfo.RegistrationKey);
        }
    }
}
