/*
 * Builds the navigation menu tree for a development under a synthetic root folder and caches the
 * tree per development id. Get checks the dictionary, then reads saved JSON from disk or fetches
 * it from the web API. The web request also carries a device type chosen from the app settings.
 * Both paths hand the JSON array to Parse, which adds each converted MenuItemApiResultModel as a
 * direct child of the root. On the web path, the raw response is saved before parsing when the
 * development is unlocked.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using Debug = UnityEngine.Debug;

namespace BraviLor.Scripts.Services
{
    public interface IGetMenuItemsService : IService<NavigationItem>
    {
    }

    public class GetMenuItemsService : IGetMenuItemsService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;

        public GetMenuItemsService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        private const string FileName = "ServiceCache/menuItems.txt";

        /// <summary>
        /// Per-id cache holding the root node of each menu tree.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, NavigationItem> _menuItems =
            new System.Collections.Generic.Dictionary<int, NavigationItem>();

        public async Task<NavigationItem> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // A hit returns the same root object built earlier, with no reload.
            if (_menuItems.ContainsKey(developmentId))
                return _menuItems[developmentId];

            var menuItem = _settingsService.AppSettings.IsLoadingFromCache
                ? await LoadFromLocal(developmentId)
                : await GetFromWebApi(developmentInfo);

            // Add throws on a duplicate key; the check above keeps sequential repeat calls from
            // getting here.
            _menuItems.Add(developmentId, menuItem);
            return menuItem;
        }

        private async Task<NavigationItem> LoadFromLocal(int developmentId)
        {
            var data = await _fileUtility.LoadTextFromFile(developmentId + "/" + FileName);
            return Parse(data);
        }

        private async Task<NavigationItem> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // Customer mode takes precedence: it sends 4 whatever the tablet flag is, tablet mode
            // alone sends 2, and neither sends 1.
            var deviceType = _settingsService.AppSettings.IsCustomerMode
                ? 4
                : _settingsService.AppSettings.IsTabletModeEnabled
                    ? 2
                    : 1;
            // Example: with tablet mode on and id 7, the path ends /7/2 followed by a slash and
            // the IgnoreLockState value.
            var requestUriString =
                $"{_settingsService.AppSettings.ApiUrl}{Constants.Routes.GetMenuItems}/{developmentId}/{deviceType}" +
                $"/{_settingsService.AppSettings.IgnoreLockState}";
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            try
            {
                string data = await webClient.GetStringAsync(new Uri(requestUriString));
                
                // Here the response is saved before Parse runs, so text that then fails to parse
                // is still written to the cache file.
                if(!developmentInfo.LockStatus)
                    await _fileUtility.SaveTextToLocalFile(data, developmentId + "/" + FileName);
                
                return Parse(data);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                throw;
            }
        }

        private static NavigationItem Parse(string returnStr)
        {
            // A fresh root with Id 0 and name Root is built on each call and returned even when
            // the JSON holds no items.
            var root = new NavigationItem
            {
                SubNodes = new System.Collections.Generic.List<NavigationItem>(),
                Id = 0,
                Name = "Root",
                Type = NavigationItemType.Folder
            };

            var apiResult = JsonConvert.DeserializeObject<System.Collections.Generic.List<MenuItemApiResultModel>>(returnStr);

            // A null deserialization result leaves the root with an empty SubNodes list.
            if (apiResult == null)
                return root;
            // Each API item becomes one top-level child; any deeper levels are whatever FromApi
            // builds.
            foreach (var m in apiResult) root.SubNodes.Add(m.FromApi());

            return root;
        }
    }
}
