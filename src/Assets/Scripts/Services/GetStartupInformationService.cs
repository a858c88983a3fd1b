/*
 * Builds a RootDevelopmentInfo for a development from the startup-information JSON, read either
 * from a cached file or from the web API, and keeps the result in memory per development id. Get
 * chooses the source from AppSettings.IsLoadingFromCache. The web path writes the raw response to
 * disk whatever the lock status. Parse reads the top-level object by hand through JObject. For a
 * development group it hands off to helpers that build the map, the style and the child
 * development list; for a single development it reads only the lock status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities;

namespace BraviLor.Scripts.Services
{
    public interface IGetRootDevelopmentInfoService : IService<RootDevelopmentInfo>
    {
    }

    public class GetStartupInformationService : IGetRootDevelopmentInfoService
    {
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;
        private const string FileName = "ServiceCache/startup.txt";

        /// <summary>
        /// One entry per development id; the first result stays for the life of this service.
        /// </summary>
        private readonly Dictionary<int, RootDevelopmentInfo> _rootDevelopmentInfos =
            new Dictionary<int, RootDevelopmentInfo>();

        public GetStartupInformationService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        public async Task<RootDevelopmentInfo> Get(DevelopmentInfo developmentInfo)
        {
            var key = developmentInfo.Id;
            if (_rootDevelopmentInfos.ContainsKey(key))
            {
                return _rootDevelopmentInfos[key];
            }

            var rootDevelopmentInfo = _settingsService.AppSettings.IsLoadingFromCache
                ? await GetFromLocal(developmentInfo.Id)
                : await GetFromWebApi(developmentInfo);

            // Parse never reads an id from the JSON, so without this the result would keep Id 0.
            rootDevelopmentInfo.Id = developmentInfo.Id;
            _rootDevelopmentInfos.Add(key, rootDevelopmentInfo);

            return rootDevelopmentInfo;
        }

        private async Task<RootDevelopmentInfo> GetFromLocal(int developmentId)
        {
            var data = await _fileUtility.LoadTextFromFile($"{developmentId}/{FileName}");
            return Parse(data);
        }

        private async Task<RootDevelopmentInfo> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;

            // Unlike the theme and site-plan routes, no ignore-lock segment is appended here.
            var requestUriString = _settingsService.AppSettings.ApiUrl +
                                   $"{Constants.Routes.GetStartupInformation}/{developmentId}";

            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            try
            {
                var data = await webClient.GetStringAsync(requestUriString);
                var startupInfo = Parse(data);

                // Saved even for locked developments, unlike in the theme and site-plan services.
                await _fileUtility.SaveTextToLocalFile(data, $"{developmentInfo.Id}/{FileName}");

                return startupInfo;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                throw;
            }
        }

        private RootDevelopmentInfo Parse(string returnStr)
        {
            // Returns null when the text deserializes to null, for example the literal JSON null.
            var dataObject = JsonConvert.DeserializeObject<JObject>(returnStr);
            if (dataObject == null)
            {
                return null;
            }

            // Any type value other than exactly DevelopmentGroup, including a missing one, is
            // treated as a single Development.
            var result = new RootDevelopmentInfo
            {
                Type = dataObject.Value<string>("type") == "DevelopmentGroup"
                    ? DevelopmentType.DevelopmentGroup
                    : DevelopmentType.Development,
                Name = dataObject.Value<string>("name"),
                RegistrationKey = dataObject.Value<string>("registrationKey")
            };

            // Group fields are parsed only for groups. A group's own LockStatus stays false,
            // because the lock flag is read only in the else branch.
            if (result.Type == DevelopmentType.DevelopmentGroup)
            {
                result.DevelopmentGroupInfo = new DevelopmentGroupInfo
                {
                    MultipleDevelopmentMapProperties =
                        ParseMapData(dataObject.Value<JObject>("developmentGroupMap")),
                    Style = ParseStyleData(dataObject.Value<JObject>("style")),
                    SubDevelopments = ParseDevelopments(dataObject.Value<JArray>("developments"))
                };
            }
            else
            {
                // Lock status arrives as a number, and only 1 means locked, so 0 and 2 both count
                // as unlocked.
                result.LockStatus = dataObject.Value<int>("lockStatus") == 1;
            }

            return result;
        }

        /// <summary>
        /// Builds one child for each object in the developments array, in array order. Each child
        /// gets its id, key, name, key features, image, position, house and apartment ranges and
        /// lock status.
        /// </summary>
        private List<ChildDevelopmentInfo> ParseDevelopments(JArray rawData)
        {
            var result = new List<ChildDevelopmentInfo>();

            foreach (var child in rawData.Children<JObject>())
            {
                var childDevelopment = new ChildDevelopmentInfo
                {
                    Id = child.Value<int>("id")
                };


                childDevelopment.Id = child.Value<int>("id");
                childDevelopment.RegistrationKey = child.Value<string>("registrationKey");
                childDevelopment.Name = child.Value<string>("name");
                childDevelopment.KeyFeatures = child.Value<string>("keyFeatures");
                childDevelopment.ImageUrl = child.Value<string>("imageUrl");
                childDevelopment.Latitude = child.Value<double>("latitude");
                childDevelopment.Longitude = child.Value<double>("longitude");
                childDevelopment.HouseDetails =
                    ParseDevelopmentDetail(child.Value<JObject>("houseDetails"));
                childDevelopment.ApartmentDetails =
                    ParseDevelopmentDetail(child.Value<JObject>("apartmentDetails"));
                // Same rule as for the root: a lock status of 1 means locked.
                childDevelopment.LockStatus = child.Value<int>("lockStatus") == 1;
                result.Add(childDevelopment);
            }


            return result;
        }

        private DevelopmentPriceBedroomDetail ParseDevelopmentDetail(JObject rawData)
        {
            var result = new DevelopmentPriceBedroomDetail();

            // An empty object keeps the defaults, so DoesExist stays false and every range reads
            // zero.
            if (rawData.HasValues)
            {
                result.MinBedroomNumber = rawData.Value<int>("minBedroomNumber");
                result.MaxBedroomNumber = rawData.Value<int>("maxBedroomNumber");
                result.MinPrice = rawData.Value<int>("minPrice");
                result.MaxPrice = rawData.Value<int>("maxPrice");
                // Reads the flag from the key doesExists, spelled as it appears in the response.
                result.DoesExist = rawData.Value<bool>("doesExists");
            }

            return result;
        }

        private MultipleDevelopmentStyle ParseStyleData(JObject rawData)
        {
            // Each colour is converted from a hex string by ColorExtension.ConvertFromHexCode; the
            // logo and video stay as URL strings.
            var result = new MultipleDevelopmentStyle
            {
                MainColour = ColorExtension.ConvertFromHexCode(rawData.Value<string>("mainColour")),
                SecondaryColour = ColorExtension.ConvertFromHexCode(rawData.Value<string>("secondaryColour")),
                SliderColour = ColorExtension.ConvertFromHexCode(rawData.Value<string>("sliderColour")),
                SecondaryTextColour = ColorExtension.ConvertFromHexCode(rawData.Value<string>("secondaryTextColour")),
                TextColour = ColorExtension.ConvertFromHexCode(rawData.Value<string>("textColour")),
                MarkerColour = ColorExtension.ConvertFromHexCode(rawData.Value<string>("markerColour")),
                LogoUrl = rawData.Value<string>("logo"),
                Video = rawData.Value<string>("video")
            };

            return result;
        }

        private MultipleDevelopmentMapProperties ParseMapData(JObject rawData)
        {
            // ZoomLevel is read as an integer and widened to double; the style string comes from
            // the response's map-style key.
            var result = new MultipleDevelopmentMapProperties
            {
                Latitude = rawData.Value<double>("latitude"),
                Longitude = rawData.Value<double>("longitude"),
                ZoomLevel = rawData.Value<int>("zoomLevel"),
                MapStyle = rawData.Value<string>("bingMapStyle")
            };


            return result;
        }
    }
}
