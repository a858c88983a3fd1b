/*
 * Fetches the local-area description for a development and memoizes it per development id. Get
 * consults the dictionary, then either reads saved JSON text from disk or requests it from the web
 * API. Both routes pass the text through Parse, which deserializes one LocalAreaApiResultModel
 * object and converts it with FromApi. When the development is unlocked, the web route writes the
 * raw response to the file the disk route reads.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.LocalArea;

namespace BraviLor.Scripts.Services
{
    public interface IGetLocalAreaService : IService<LocalArea>
    {
    }

    public class GetLocalAreaService : IGetLocalAreaService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;

        public GetLocalAreaService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }
        
        /// <summary>
        /// Combined with the id as id/ServiceCache/localArea.txt.
        /// </summary>
        private const string FileName = "ServiceCache/localArea.txt";
        private readonly System.Collections.Generic.Dictionary<int, LocalArea> _localAreas =
            new System.Collections.Generic.Dictionary<int, LocalArea>();

        public async Task<LocalArea> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // A hit returns the stored instance; later calls do not refresh it.
            if (_localAreas.ContainsKey(developmentId))
                return _localAreas[developmentId];
            
            var localArea = _settingsService.AppSettings.IsLoadingFromCache
                ? await GetFromLocal(developmentId)
                : await GetFromWebApi(developmentInfo);

            // Reached only after a successful load, because an exception from either source
            // propagates before this Add.
            _localAreas.Add(developmentId, localArea);
            return localArea;
        }
        
        private async Task<LocalArea> GetFromLocal(int developmentId)
        {
            var data = await _fileUtility.LoadTextFromFile(developmentId + "/" + FileName);
            return Parse(data);
        }

        private async Task<LocalArea> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // The route, development id and IgnoreLockState value form the path segments, as in
            // the gallery and plot requests.
            var requestUriString = $"{_settingsService.AppSettings.ApiUrl}{Constants.Routes.GetLocalArea}/{developmentId}" +
                                   $"/{_settingsService.AppSettings.IgnoreLockState}";
            
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            try
            {
                var data = await webClient.GetStringAsync(new Uri(requestUriString));
                // Parsing before saving means text that fails to deserialize is not written to the
                // cache file.
                var localArea = Parse(data);
                if(!developmentInfo.LockStatus)
                    await _fileUtility.SaveTextToLocalFile(data, developmentId + "/" + FileName);
                return localArea;
            }
            catch (Exception e)
            {
                // Logs through System.Diagnostics.Debug rather than the Unity console, then
                // rethrows so no entry is cached.
                System.Diagnostics.Debug.WriteLine(e.Message);
                throw;
            }
        }

        private LocalArea Parse(string data)
        {
            // Deserializes a single object, not an array, so the text must be a JSON object shaped
            // like LocalAreaApiResultModel.
            var apiResult = JsonConvert.DeserializeObject<LocalAreaApiResultModel>(data);
            return apiResult.FromApi();
        }
    }
}
