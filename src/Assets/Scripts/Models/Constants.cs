/*
 * Holds app-wide constant values: local storage folders and the relative API route strings. Routes
 * hold no host; the services build a request address by joining AppSettings.ApiUrl, a route and
 * further path segments.
 */
using UnityEngine;

namespace BraviLor.Scripts.Models
{
    public class Constants
    {
        /// <summary>
        /// Both folders resolve to Unity's per-user persistent data path, read once when the class
        /// is first used.
        /// </summary>
        public static string LocalFolder = Application.persistentDataPath;
        public static string LocalCacheFolder = Application.persistentDataPath;
        public static string HiddenStatusName = "Hidden";
        
        /// <summary>
        /// Routes fall into three groups by prefix (AssetsApi, api/v1 and v2), and each is a path
        /// with no leading slash. The services join ApiUrl and the route with nothing between them,
        /// so they rely on ApiUrl ending in a slash.
        /// </summary>
        public struct Routes
        {
            public const string Assets = "AssetsApi";
            public const string GetAssetSizes = "AssetsApi/get-sizes";
            public const string Authenticate = "AssetsApi/authenticate";
            
            public const string GetStyle = "api/v1/GetStyle";
            public const string GetDevelopmentLockStatus = "api/v1/GetDevelopmentLockStatus";
            public const string GetClientInfo = "api/v1/GetClientInfo";
            public const string GetGdprInformation = "api/v1/GetGdprInformation";
            public const string GetLocalArea = "api/v1/GetLocalArea";
            public const string GetMenuItems = "api/v1/GetMenuItems";
            public const string GetPlots = "api/v1/GetPlots";
            public const string GetPlotsContainer = "api/v1/GetPlotsContainer";
            /// <summary>
            /// The constant name says 3D but the path spells ThreeD; GetSitePlan3dService appends
            /// the development id and the ignore-lock setting to it.
            /// </summary>
            public const string Get3DSitePlan = "api/v1/GetThreeDSitePlan";
            public const string GetVRSettings = "api/v1/GetVRSettings";
            public const string GetDevelopmentSettings = "api/v1/GetDevelopmentSettings";
            public const string GetPlotStatuses = "api/v1/GetPlotStatuses";
            public const string GetGalleries = "api/v1/GetGalleries";
            public const string SendEMail = "api/v1/SendEMail";
            /// <summary>
            /// GetStartupInformationService appends only the development id to this route, with no
            /// lock-state segment.
            /// </summary>
            public const string GetStartupInformation = "api/v1/GetStartupInformation";
            public const string GetPlotListingSettings = "api/v1/GetPlotListingSettings";
            public const string GetDevelopmentInformationByPublicKey = "api/v1/GetDevelopmentInformationByPublicKey";
            public const string CreateCustomer = "v2/CreateCustomer";
            public const string GetCustomerSelections = "v2/GetCustomerSelections";
            public const string SaveCustomerSelectionThumbnail = "v2/SaveCustomerSelectionThumbnail";
            public const string SaveCustomerSelection = "v2/SaveCustomerSelection";
            public const string DeleteCustomerSelection = "v2/DeleteCustomerSelection";
            public const string SendCustomerSelectionConfirmationEmail = "v2/SendCustomerSelectionConfirmationEmail";
            public const string ConfirmCustomerSelection = "v2/ConfirmCustomerSelection";
            public const string GetRoomConfirmationSettings = "v2/GetRoomConfirmationSettings";
            public const string GetRoomConfiguration = "v2/GetRoomConfiguration";
            public const string GetRoomDefinition = "v2/GetRoomDefinition";
            public const string GetCustomerFavourites = "v2/GetCustomerFavourites";
            public const string AddPlotsCustomerFavourites = "v2/AddPlotsCustomerFavourites";
            public const string ClearPlotsFromCustomerFavourites = "v2/ClearPlotsFromCustomerFavourites";
        }
    }
}
