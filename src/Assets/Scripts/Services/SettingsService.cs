/*
 * Holds the app's AppSettings, which start as defaults and are replaced by the contents of
 * settings.json in Unity's streaming assets folder when LoadSettings succeeds. SaveSettings writes
 * the current settings back to that same file.
 */
using System;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models.App;
using UnityEngine;


namespace BraviLor.Scripts.Services
{
    public class SettingsService
    {
        /// <summary>
        /// A public field that the loader services read directly, for example ApiUrl and
        /// IsLoadingFromCache.
        /// </summary>
        public AppSettings AppSettings;

        private const string SettingsFileName = "settings.json";
        private readonly IFileUtility _fileUtility;

        public SettingsService(IFileUtility fileUtility)
        {
            _fileUtility = fileUtility;
            AppSettings = new AppSettings();
        }


        public async UniTask<bool> LoadSettings()
        {
            var json = await _fileUtility.LoadTextFromFile(SettingsFileName, Application.streamingAssetsPath);

            // No text, or a JSON null, keeps the current settings and returns false.
            if (json == null)
            {
                return false;
            }

            var settings = JsonConvert.DeserializeObject<AppSettings>(json);

            if (settings == null)
            {
                return false;
            }

            AppSettings = settings;
            return true;
        }

        public async UniTask SaveSettings()
        {
            var json = JsonConvert.SerializeObject(AppSettings);
            await _fileUtility.SaveTextToLocalFile(json, SettingsFileName, Application.streamingAssetsPath);
        }
    }
}
