/*
 * Holds the app's configuration; with opt-in serialisation, only the fields marked JsonProperty
 * are written to or read from JSON, and every other field keeps its default on load.
 */
using Newtonsoft.Json;
using BraviLor.Scripts.Utilities;

namespace BraviLor.Scripts.Models.App
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AppSettings
    {
        [JsonProperty] public int DevelopmentId;

        [JsonProperty] public string ApiUrl = "https://api-test.listings.example/";
        [JsonProperty] public string DevelopmentRegistrationKey;
        /// <summary>
        /// The scales default to 1 for the whole app and 0.7 for the menu.
        /// </summary>
        [JsonProperty]
        public double GlobalScale = 1;
        [JsonProperty] public double MenuScale = 0.7;
        [JsonProperty] public double MaxWidth = 1200;
        [JsonProperty] public double MaxHeight = 1200;
        [JsonProperty] public bool CanRotate = false;
        [JsonProperty] public bool CanScale = true;
        [JsonProperty] public int MinPrice = 0;
        [JsonProperty] public int MaxPrice = 0;
        [JsonProperty] public int MinBedroom = 1;
        [JsonProperty] public int MaxBedroom = 5;
        [JsonProperty] public double DurationForEnteringIdleState = 10;
        [JsonProperty] public bool IsCustomerMode = false;
        [JsonProperty] public bool IsUnityDebugConsoleVisible = false;
        /// <summary>
        /// The fields below have no JsonProperty, so they are runtime state that is never saved and
        /// always resets to these defaults.
        /// </summary>
        public bool IsLoadingFromCache = false;
        public bool IsDevelopmentLocked = false;

        public bool IsFileCachingEnabled = true;
        public bool IgnoreLockState = false;

        public bool IsLightingModuleEnabled = false;
        public string LightingModuleIp;
        public int LightingModulePort;
        public bool IsTabletModeEnabled;
        public bool IsLocationCallEnabled = true;
    }
}
