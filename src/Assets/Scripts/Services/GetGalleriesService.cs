/*
 * Loads the gallery list for a development and keeps it in memory per development id. Get checks
 * that dictionary first. On a miss it picks a source from the cache setting: a text file saved
 * earlier under the development's id, or the web API. Both paths end in Parse, which turns a JSON
 * array into Gallery objects. The web path writes the raw JSON response to the same file the local
 * path reads, so a later cache-mode run can replay it.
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
    public interface IGetGalleriesService : IService<List<Gallery>>
    {
    }

    public class GetGalleriesService : IGetGalleriesService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;

        public GetGalleriesService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Appended to the development id, so id 12 gives 12/ServiceCache/galleries.txt; the web
        /// path writes this file and the local path reads it.
        /// </summary>
        private const string FileName = "ServiceCache/galleries.txt";
        /// <summary>
        /// Results keyed by development id, added once per id by Get and not removed in this class,
        /// so they live as long as the service instance.
        /// </summary>
        private readonly Dictionary<int, List<Gallery>> _galleries = new Dictionary<int, List<Gallery>>();

        public async Task<List<Gallery>> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // A repeated call for the same id returns the same list object without touching disk
            // or network.
            if (_galleries.ContainsKey(developmentId))
                return _galleries[developmentId];

            var galleries = _settingsService.AppSettings.IsLoadingFromCache
                ? await GetFromLocal(developmentId)
                : await GetFromWebApi(developmentInfo);

            // Dictionary.Add throws on an existing key; the check at the top of Get is what keeps
            // a second sequential call for this id from getting here.
            _galleries.Add(developmentId, galleries);
            return galleries;
        }
        
        private async Task<List<Gallery>> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // Example: ApiUrl, then the gallery route, then /12, then a slash and the
            // IgnoreLockState value.
            var requestUriString = $"{_settingsService.AppSettings.ApiUrl}{Constants.Routes.GetGalleries}/{developmentId}" +
                                   $"/{_settingsService.AppSettings.IgnoreLockState}";
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            try
            {
                var returnStr = await webClient.GetStringAsync(new Uri(requestUriString));
                var galleries = Parse(returnStr);
                // The raw JSON text is saved, not the parsed list, and only when the development
                // is not locked; because Parse runs first, text that fails to parse is never
                // written.
                if(!developmentInfo.LockStatus)
                    await _fileUtility.SaveTextToLocalFile(returnStr, developmentId + "/" + FileName);
                return galleries;
            }
            catch (Exception e)
            {
                // The message goes to the Unity console and the exception is rethrown, so Get adds
                // no entry and the caller sees the original error.
                UnityEngine.Debug.Log(e.Message);
                throw;
            }
        }

        private async Task<List<Gallery>> GetFromLocal(int developmentId)
        {
            var galleriesResult = await _fileUtility.LoadTextFromFile(developmentId + "/" + FileName);
            return Parse(galleriesResult);
        }

        private List<Gallery> Parse(string source)
        {
            var galleries = new List<Gallery>();
            var apiResult = JsonConvert.DeserializeObject<List<GalleryApiResultModel>>(source);
            // A null deserialization result, such as from the JSON literal null, gives an empty
            // list instead of an exception.
            if (apiResult == null)
                return galleries;
            foreach (var g in apiResult) galleries.Add(g.FromApi());

            return galleries;
        }
    }
}
