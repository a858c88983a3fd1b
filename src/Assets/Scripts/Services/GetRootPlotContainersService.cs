/*
 * Retrieves the top-level plot containers for a development and holds them in memory per
 * development id. Get serves a cached list if one exists; otherwise it loads JSON text from disk
 * or from the web API, chosen by the cache setting. Both routes finish in Parse, which converts
 * each PlotContainerApiResultModel through FromApi. On the web route, the response is written to
 * the local file before parsing, only for unlocked developments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.Property;

namespace BraviLor.Scripts.Services
{
    public interface IGetRootPlotContainersService : IService<List<PlotContainer>>
    {
    }

    public class GetRootPlotContainersService : IGetRootPlotContainersService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;

        public GetRootPlotContainersService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Per-development file id/ServiceCache/rootPlotContainer.txt, shared by the save and load
        /// paths.
        /// </summary>
        private const string FileName = "ServiceCache/rootPlotContainer.txt";

        /// <summary>
        /// Cache of container lists keyed by development id.
        /// </summary>
        private readonly Dictionary<int, List<PlotContainer>> _rootPlotContainers =
            new Dictionary<int, List<PlotContainer>>();

        public async Task<List<PlotContainer>> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // A hit returns the stored list without any disk or network access.
            if (_rootPlotContainers.ContainsKey(developmentId))
                return _rootPlotContainers[developmentId];

            var plotContainers = _settingsService.AppSettings.IsLoadingFromCache
                ? await LoadFromLocal(developmentId)
                : await GetFromWebApi(developmentInfo);

            // An id whose load threw never reaches this line, so it stays uncached and is loaded
            // again on the next call.
            _rootPlotContainers.Add(developmentId, plotContainers);
            return plotContainers;
        }

        private async Task<List<PlotContainer>> LoadFromLocal(int developmentId)
        {
            var txt = await _fileUtility.LoadTextFromFile(developmentId + "/" + FileName);
            return Parse(txt);
        }

        private async Task<List<PlotContainer>> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // Built from ApiUrl, the containers route, the id and the IgnoreLockState value; for
            // example, id 5 puts /5 before that last segment.
            var requestUriString =
                $"{_settingsService.AppSettings.ApiUrl}{Constants.Routes.GetPlotsContainer}/{developmentId}" +
                $"/{_settingsService.AppSettings.IgnoreLockState}";
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            try
            {
                var returnStr = await webClient.GetStringAsync(new Uri(requestUriString));
                // The save comes before parsing, so a response that then fails in Parse is still
                // on disk for the next cache-mode load.
                if(!developmentInfo.LockStatus)
                    await _fileUtility.SaveTextToLocalFile(returnStr, developmentId + "/" + FileName);
                return Parse(returnStr);
            }
            catch (Exception e)
            {
                // Debug here resolves to System.Diagnostics.Debug through the using directive, not
                // the Unity logger; the exception is rethrown after logging.
                Debug.WriteLine(e.Message);
                throw;
            }
        }

        private List<PlotContainer> Parse(string text)
        {
            var plotContainers = new List<PlotContainer>();
            var apiResult = JsonConvert.DeserializeObject<List<PlotContainerApiResultModel>>(text);
            // A null deserialization result gives an empty list rather than an error.
            if (apiResult == null)
                return plotContainers;

            foreach (var container in apiResult) plotContainers.Add(container.FromApi());

            return plotContainers;
        }
    }
}
