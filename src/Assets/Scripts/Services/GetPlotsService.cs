/*
 * Provides the list of plots for a development, memoized per development id. Get returns a cached
 * list when present. Otherwise it reads saved JSON from disk or requests it from the web API,
 * according to the cache setting. Both branches parse the JSON array into Plot objects with Parse.
 * The web branch stores the raw response in the file the disk branch reads, provided the
 * development is not locked.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.Property;

namespace BraviLor.Scripts.Services
{
    public interface IGetPlotsService : IService<List<Plot>>
    {
    }

    public class GetPlotsService : IGetPlotsService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;

        public GetPlotsService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }
        
        /// <summary>
        /// Stored per development as id/ServiceCache/plots.txt.
        /// </summary>
        private const string FileName = "ServiceCache/plots.txt";
        /// <summary>
        /// Plot lists by development id. Each id is added at most once and the same list object is
        /// handed out afterwards, so a change one caller makes to it is seen by later callers.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, List<Plot>> _plots =
            new System.Collections.Generic.Dictionary<int, List<Plot>>();

        public async Task<List<Plot>> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            if (_plots.ContainsKey(developmentId))
                return _plots[developmentId];

            // IsLoadingFromCache is read on each miss, so changing it affects only ids not yet
            // cached.
            var plots = _settingsService.AppSettings.IsLoadingFromCache
                ? await GetFromLocal(developmentId)
                : await GetFromWebApi(developmentInfo);

            _plots.Add(developmentId, plots);
            return plots;
        }
        
        private async Task<List<Plot>> GetFromLocal(int developmentId)
        {
            var data = await _fileUtility.LoadTextFromFile(developmentId + "/" + FileName);
            return Parse(data);
        }

        private async Task<List<Plot>> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // Example: ApiUrl, the plots route, /12, then a slash and the IgnoreLockState value.
            var requestUriString = $"{_settingsService.AppSettings.ApiUrl}{Constants.Routes.GetPlots}/{developmentId}" +
                                   $"/{_settingsService.AppSettings.IgnoreLockState}";
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            try
            {
                var data = await webClient.GetStringAsync(new Uri(requestUriString));

                // Parsing before the save keeps unparseable text out of the cache file.
                var plotList = Parse(data);
                if(!developmentInfo.LockStatus)
                    await _fileUtility.SaveTextToLocalFile(data, developmentId + "/" + FileName);
                return plotList;
            }
            catch (Exception e)
            {
                // Logged and rethrown, leaving no dictionary entry for this id, so a later call
                // tries the load again.
                UnityEngine.Debug.Log(e.Message);
                throw;
            }
        }


        private static System.Collections.Generic.List<Plot> Parse(string returnStr)
        {
            var plotList = new System.Collections.Generic.List<Plot>();
            var apiResult = JsonConvert.DeserializeObject<System.Collections.Generic.List<PlotApiResultModel>>(returnStr);
            // A null result yields an empty list, which Get caches like any other.
            if (apiResult == null)
                return plotList;
            foreach (var p in apiResult) plotList.Add(p.FromApi());

            return plotList;
        }
    }
}
