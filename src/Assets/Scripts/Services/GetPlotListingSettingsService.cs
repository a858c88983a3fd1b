/*
 * Loads the plot listing settings for a development and caches the sorted list per development id.
 * Unlike its siblings, both sources return raw text, and Get runs the single Parse call itself.
 * Parse deserializes the text, converts each entry with FromApi and sorts by Order. The web
 * request saves its response to disk without checking the development's lock status, and its URL
 * has no IgnoreLockState segment.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.App;
using Debug = UnityEngine.Debug;

namespace BraviLor.Scripts.Services
{
    public interface IGetPlotListingSettingsService : IService<System.Collections.Generic.List<PlotListingSettings>>
    {
    }
    
    public class GetPlotListingSettingsService : IGetPlotListingSettingsService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;
        /// <summary>
        /// Combined with the development id as id/ServiceCache/plotListingSettings.txt.
        /// </summary>
        private const string FileName = "ServiceCache/plotListingSettings.txt";
        /// <summary>
        /// Cache of parsed, ordered lists keyed by development id; each id is added once.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<PlotListingSettings>> _plotListingSettings =
            new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<PlotListingSettings>>();

        public GetPlotListingSettingsService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        public async Task<System.Collections.Generic.List<PlotListingSettings>> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            if (_plotListingSettings.ContainsKey(developmentId))
                return _plotListingSettings[developmentId];

            var settings = _settingsService.AppSettings.IsLoadingFromCache
                ? await _fileUtility.LoadTextFromFile(developmentId + "/" + FileName)
                : await GetFromWebApi(developmentInfo);
            
            // Parsing happens here for both branches, so an exception while parsing propagates
            // before anything is cached.
            var parsedSettings = Parse(settings);
            // If Parse returned null, null is stored and is returned for this id on every later
            // call as well.
            _plotListingSettings.Add(developmentId, parsedSettings);
            return parsedSettings;
        }

        
        private async Task<string> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            var requestUriString =
                $"{_settingsService.AppSettings.ApiUrl}{Constants.Routes.GetPlotListingSettings}/{developmentId}";
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            string returnStr;
            try
            {
                returnStr = await webClient.GetStringAsync(new Uri(requestUriString));
                // Saved before any parsing and whatever the lock status, so the file is written
                // even for locked developments.
                await _fileUtility.SaveTextToLocalFile(returnStr, developmentId + "/" + FileName);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                throw;
            }

            // Returns the unparsed text; Get turns it into settings.
            return returnStr;
        }

        private System.Collections.Generic.List<PlotListingSettings> Parse(string data)
        {
            // The null-conditional makes the whole expression null when deserialization gives
            // null, rather than an empty list. Otherwise items are sorted ascending by Order, and
            // because OrderBy is stable, equal Order values keep their JSON order. Example: Orders
            // 3, 1, 2 come out as 1, 2, 3.
            return JsonConvert.DeserializeObject<System.Collections.Generic.List<PlotListingSettingsResultModel>>(data)
                ?.ConvertAll(PlotListingSettingsExtension.FromApi)
                .OrderBy(s => s.Order)
                .ToList();
        }
    }
}
