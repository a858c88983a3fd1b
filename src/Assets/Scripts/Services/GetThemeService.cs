/*
 * Loads a development's Theme from either a cached file or the web API and keeps it in memory per
 * development id. Get picks the source from AppSettings.IsLoadingFromCache. The web path writes
 * the raw JSON to disk unless the development is locked. Both paths deserialize into
 * ThemeApiResultModel and convert the result with ThemeFromAPI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Utilities;

namespace BraviLor.Scripts.Services
{
    public interface IGetThemeService : IService<Theme>
    {
    }

    public class GetThemeService : IGetThemeService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;
        /// <summary>
        /// Entries are only ever added, so the stored theme for an id is returned even after
        /// settings change.
        /// </summary>
        private readonly Dictionary<int, Theme> _themes = new Dictionary<int, Theme>();

        private const string FileName = "ServiceCache/theme.txt";

        public GetThemeService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        public async Task<Theme> Get(DevelopmentInfo developmentInfo)
        {
            var key = developmentInfo.Id;
            if (_themes.ContainsKey(key))
            {
                return _themes[key];
            }

            var theme = _settingsService.AppSettings.IsLoadingFromCache
                ? await GetFromLocal(key)
                : await GetFromWebApi(developmentInfo);

            _themes.Add(key, theme);
            return theme;
        }

        private async Task<Theme> GetFromLocal(int developmentId)
        {
            // Reads developmentId/ServiceCache/theme.txt, the file the web path writes.
            var result = await _fileUtility.LoadTextFromFile($"{developmentId}/{FileName}");

            return Parse(result);
        }

        private async Task<Theme> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;

            // The path is the style route, then the development id, then the ignore-lock setting
            // as text.
            var requestUriString =
                $"{_settingsService.AppSettings.ApiUrl}{Constants.Routes.GetStyle}/{developmentId}" +
                $"/{_settingsService.AppSettings.IgnoreLockState}";

            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);

            Theme theme;

            try
            {
                var returnStr = await webClient.GetStringAsync(requestUriString);

                theme = Parse(returnStr);

                // A locked development is not written to disk, so a later cache-mode load depends
                // on an earlier save.
                if (!developmentInfo.LockStatus)
                {
                    await _fileUtility.SaveTextToLocalFile(returnStr, $"{developmentId}/{FileName}");
                }
            }
            catch (Exception e)
            {
                // Errors are logged to the Unity console and rethrown, so Get fails and nothing is
                // stored in memory.
                UnityEngine.Debug.Log(e.Message);
                throw;
            }

            return theme;
        }

        /// <summary>
        /// Static because it uses no instance state.
        /// </summary>
        private static Theme Parse(string data)
        {
            var parsedData = JsonConvert.DeserializeObject<ThemeApiResultModel>(data);
            return parsedData.ThemeFromAPI();
        }
    }
}
