/*
 * Loads the 3D site plans for a development, either from a file cached on disk or from the web
 * API, and keeps each result in memory per development id. Get picks the source from
 * AppSettings.IsLoadingFromCache. The web path saves the raw response text to disk for later
 * cache-mode loads unless the development is locked. Both paths use Parse to turn the JSON into
 * Siteplan3D models.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.Property;

namespace BraviLor.Scripts.Services
{
    public interface IGetSitePlan3dService : IService<List<Siteplan3D>>
    {
    }

    public class GetSitePlan3dService : IGetSitePlan3dService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;
        /// <summary>
        /// Keyed by development id. Entries are only ever added, so a second Get for the same id
        /// returns the first list even if settings change.
        /// </summary>
        private readonly Dictionary<int, List<Siteplan3D> > _sitePlans3D = new Dictionary<int, List<Siteplan3D> >();

        /// <summary>
        /// Stored under a folder named by the development id; for example, id 42 gives
        /// 42/ServiceCache/siteplan3D.txt.
        /// </summary>
        private const string FileName = "ServiceCache/siteplan3D.txt";

        public GetSitePlan3dService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        public async Task<List<Siteplan3D>> Get(DevelopmentInfo developmentInfo)
        {
            var key = developmentInfo.Id;
            if (_sitePlans3D.ContainsKey(key))
            {
                return _sitePlans3D[key];
            }

            var sitePlans3D = _settingsService.AppSettings.IsLoadingFromCache
                ? await GetFromLocal(developmentInfo.Id)
                : await GetFromWebApi(developmentInfo);

            _sitePlans3D.Add(key, sitePlans3D);

            return sitePlans3D;
        }

        private async Task<List<Siteplan3D> > GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            // The last segment is the ignore-lock setting written out as text, placed after the
            // id.
            var requestUriString =
                $"{_settingsService.AppSettings.ApiUrl}{Constants.Routes.Get3DSitePlan}/{developmentInfo.Id}" +
                $"/{_settingsService.AppSettings.IgnoreLockState}";

            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            try
            {
                var data = await webClient.GetStringAsync(requestUriString);
                var parsedData = Parse(data);

                // A locked development is fetched but not written to disk.
                if (!developmentInfo.LockStatus)
                {
                    await _fileUtility.SaveTextToLocalFile(data, $"{developmentInfo.Id}/{FileName}");
                }

                return parsedData;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                throw;
            }
        }

        private async Task<List<Siteplan3D>>  GetFromLocal(int developmentId)
        {
            var data = await _fileUtility.LoadTextFromFile($"{developmentId}/{FileName}");
            return Parse(data);
        }

        private List<Siteplan3D> Parse(string returnStr)
        {
            var apiModel = JsonConvert.DeserializeObject<List<ThreeDSitePlanApiResultModel>>(returnStr);
            // A JSON null yields a null list, and Get still stores that null in memory.
            return apiModel?.Select(model => model.FromApi()).ToList();
        }
    }
}
