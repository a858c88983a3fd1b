/*
 * Supplies the settings of a development and keeps each loaded result in memory for later calls.
 * Get first checks a dictionary keyed by development id. On a miss it reads either a JSON file
 * cached on the device or the web API, depending on AppSettings.IsLoadingFromCache, and then
 * stores the parsed result. Web responses are written to that same file unless the development is
 * locked, so a later run in cache mode can read them back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;

namespace BraviLor.Scripts.Services
{
    public interface IGetDevelopmentSettingsService : IService<DevelopmentSettings>
    {
    }

    public class GetDevelopmentSettingsService : IGetDevelopmentSettingsService, IService<DevelopmentSettings>
    {
        private readonly Dictionary<int, DevelopmentSettings> _developmentSettings = new Dictionary<int, DevelopmentSettings>();

        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;

        private const string FileName = "ServiceCache/developmentSettingsService.txt";

        public GetDevelopmentSettingsService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        public async Task<DevelopmentSettings> Get(DevelopmentInfo developmentInfo)
        {
            var id = developmentInfo.Id;
            

            if (_developmentSettings.ContainsKey(id))
                return _developmentSettings[id];

            DevelopmentSettings developmentSettings;
            if (_settingsService.AppSettings.IsLoadingFromCache)
                developmentSettings = await GetFromLocal(id);
            else
                developmentSettings = await GetFromWebApi(developmentInfo);
            
          
            // Add runs only after a successful load; an exception from either source propagates
            // and leaves nothing cached, so the next call tries again.
            _developmentSettings.Add(id, developmentSettings);

            return developmentSettings;
        }

        private async Task<DevelopmentSettings> GetFromLocal(int developmentId)
        {
            // Local files sit under a folder named by id; id 7 gives
            // "7/ServiceCache/developmentSettingsService.txt".
            var path = developmentId + "/" + FileName;
            var saved = await _fileUtility.LoadTextFromFile(path);
            return Parse(saved);
        }

        private async Task<DevelopmentSettings> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var id = developmentInfo.Id;
            var requestUriString =
                _settingsService.AppSettings.ApiUrl + Constants.Routes.GetDevelopmentSettings +
                $"/{id}/{_settingsService.AppSettings.IgnoreLockState}";

            var webClient = new System.Net.Http.HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            DevelopmentSettings settings;
            try
            {
              
                // Parsing happens before saving, so a response that fails to deserialize is never
                // written to the cache file.
                var returnStr = await webClient.GetStringAsync(requestUriString);

                settings = Parse(returnStr);
                if (!developmentInfo.LockStatus)
                    await _fileUtility.SaveTextToLocalFile(returnStr, id + "/" + FileName);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(e.Message);
                throw;
            }

            return settings;
        }

        /// <summary>
        /// The JSON is mapped onto the API result model first, and FromAPI then converts it into
        /// the app's DevelopmentSettings.
        /// </summary>
        private DevelopmentSettings Parse(string str)
        {
            var apiModel = JsonConvert.DeserializeObject<DevelopmentSettingsResultModel>(str);
            return apiModel.FromAPI();
        }
    }
}
