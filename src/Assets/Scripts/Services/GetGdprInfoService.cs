/*
 * Supplies the GDPR warning and consent texts for a development, cached in memory per development
 * id. Get returns a stored entry if present. Otherwise it reads a serialized GdprInfo from a local
 * file through LoadObjectFromLocal, or fetches JSON from the web API. Unlike the raw-text services
 * alongside it, the web path saves the parsed GdprInfo object through the file utility rather than
 * the response text. The local path reads that object back without going through Parse.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.Services
{
    public interface IGdprInfoService : IService<GdprInfo>
    {
    }

    public class GetGdprInfoService : IGdprInfoService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;

        public GetGdprInfoService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        private const string FileName = "ServiceCache/gdprInfo.txt";

        /// <summary>
        /// Per-development cache; entries are added once and not removed in this class.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, GdprInfo> _gdprInfos =
            new System.Collections.Generic.Dictionary<int, GdprInfo>();

        public async Task<GdprInfo> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            if (_gdprInfos.ContainsKey(developmentId))
                return _gdprInfos[developmentId];

            var gdprInfo = _settingsService.AppSettings.IsLoadingFromCache
                ? await _fileUtility.LoadObjectFromLocal<GdprInfo>(developmentId + "/" + FileName)
                : await GetFromWebApi(developmentInfo);

            _gdprInfos.Add(developmentId, gdprInfo);
            return gdprInfo;
        }
        
        private async Task<GdprInfo> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // Unlike most sibling requests, no IgnoreLockState segment is appended; the URL ends
            // at the development id.
            var requestUriString = $"{_settingsService.AppSettings.ApiUrl}{Constants.Routes.GetGdprInformation}/{developmentId}";
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            try
            {
                var returnStr = await webClient.GetStringAsync(new Uri(requestUriString));
                var gdprInfo = Parse(returnStr);
                // The object is saved only when the development is not locked.
                if(!developmentInfo.LockStatus)
                    await _fileUtility.SerializeAndSaveToLocalFile(gdprInfo, developmentId + "/" + FileName);
                return gdprInfo;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(e.Message);
                throw;
            }
        }


        private GdprInfo Parse(string data)
        {
            // Read as a loose JObject, so only the two named properties are used and any other
            // fields in the response are ignored.
            var json = JsonConvert.DeserializeObject<JObject>(data);

            // A null parse result gives an empty GdprInfo instead of throwing.
            if (json == null)
                return new GdprInfo();

            // Value<string> yields null for an absent key, leaving that text null; the JSON name
            // gdprDescriptionText feeds GdprWarningText.
            return new GdprInfo
            {
                GdprWarningText = json.Value<string>("gdprDescriptionText"),
                GdprConsentText = json.Value<string>("gdprConsentText")
            };
        }
    }
}
