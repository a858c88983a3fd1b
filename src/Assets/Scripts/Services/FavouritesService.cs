/*
 * Reads and changes a customer's list of favourite plot ids on the backend API. Each method builds
 * its URL from the configured API base plus a route, creates an HttpClient that carries the given
 * Registration-Key header, and exchanges JSON with the server. The read method returns the plot
 * ids together with the customer's name and rethrows any failure. The three write methods return
 * true only for an HTTP 200 response and turn exceptions into false. Removing selected plots and
 * clearing all favourites both send a DELETE request to the same route and differ in whether the
 * body carries plot ids.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Customer;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace BraviLor.Scripts.Services
{
    public interface IFavouritesService
    {
        Task<GetCustomerFavouritesApiResult> GetCustomerFavourites(string email, string registrationKey);
        Task<bool> AddPlotsToFavourites(string email, List<int> plotIds, string registrationKey);
        Task<bool> RemovePlotsFromFavourites(string email, List<int> plotIds, string registrationKey);
        Task<bool> ClearFavourites(string email, string registrationKey);
    }

    public class FavouritesService : IFavouritesService
    {
        private readonly SettingsService _settingsService;

        public FavouritesService(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }
        
        public async Task<GetCustomerFavouritesApiResult> GetCustomerFavourites(string email, string registrationKey)
        {
            var apiResult = new GetCustomerFavouritesApiResult {Favourites = new List<int>()};
            var requestUriString = _settingsService.AppSettings.ApiUrl + Constants.Routes.GetCustomerFavourites + "/" + Uri.EscapeDataString(email);

            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", registrationKey);
            try
            {
                var data = await webClient.GetStringAsync(requestUriString);
                // The response is read as a loose JObject rather than a typed model, so only the
                // three fields below are used and any others are ignored.
                var result = JsonConvert.DeserializeObject<JObject>(data);
                
                // If the response lacks this array, Value returns null and the Children call
                // throws, which the catch logs and rethrows; a missing name or surname just leaves
                // that property null.
                var favourites = result.Value<JArray>("customerFavoritePlotIds");
                foreach (var child in favourites.Children())
                {
                    apiResult.Favourites.Add(child.Value<int>());
                }
                apiResult.Name = result.Value<string>("name");
                apiResult.Surname = result.Value<string>("surname");
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                throw;
            }

            return apiResult;
        }

        public async Task<bool> AddPlotsToFavourites(string email, List<int> plotIds, string registrationKey)
        {
            var requestUriString = _settingsService.AppSettings.ApiUrl + Constants.Routes.AddPlotsCustomerFavourites;

            // ToArray runs before the try block, so a null plotIds list throws to the caller
            // instead of producing false.
            var plotFavorites = new PlotFavouritesPayload
            {
                Email = email,
                PlotIds = plotIds.ToArray()
            };
            
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", registrationKey);
            
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(plotFavorites), Encoding.UTF8, "application/json");
                
                var response = await webClient.PostAsync(requestUriString, content);
                // Only status 200 counts as success; a 201 or 204 from the server is reported as
                // false.
                return (response.StatusCode == HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                return false;
            }
        }

        public async Task<bool> RemovePlotsFromFavourites(string email, List<int> plotIds, string registrationKey)
        {
            var requestUriString = _settingsService.AppSettings.ApiUrl + Constants.Routes.ClearPlotsFromCustomerFavourites;
            
            var plotFavorites = new PlotFavouritesPayload
            {
                Email = email,
                PlotIds = plotIds.ToArray()
            };
            
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", registrationKey);
            try
            {
                var json = JsonConvert.SerializeObject(plotFavorites);

                // HttpClient.DeleteAsync takes no body, so the DELETE request is built by hand to
                // carry the JSON payload.
                var request = new HttpRequestMessage
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json"),
                    Method = HttpMethod.Delete,
                    RequestUri = new Uri(requestUriString)
                };

                var result = await webClient.SendAsync(request);
                return (result.StatusCode == HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                return false;
            }

            
        }
        
        public async Task<bool> ClearFavourites(string email, string registrationKey)
        {
            var requestUriString = _settingsService.AppSettings.ApiUrl + Constants.Routes.ClearPlotsFromCustomerFavourites;
            
            // The body carries only the email and no plotIds, unlike RemovePlotsFromFavourites,
            // which sends to the same route.
            var plotFavorites = new ClearFavouritesPayload {Email = email};
            
            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", registrationKey);
            try
            {
                var request = new HttpRequestMessage
                {
                    Content = new StringContent(JsonConvert.SerializeObject(plotFavorites), Encoding.UTF8, "application/json"),
                    Method = HttpMethod.Delete,
                    RequestUri = new Uri(requestUriString)
                };

                var result = await webClient.SendAsync(request);
                return (result.StatusCode == HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                return false;
            }
        }
        
        /// <summary>
        /// The DataMember names fix the JSON keys, so Email is sent as "customerEMail" and PlotIds
        /// as "plotIds".
        /// </summary>
        [DataContract]
        private class PlotFavouritesPayload
        {
            [DataMember(Name = "customerEMail")]
            public string Email;
            
            [DataMember(Name = "plotIds")]
            public int[] PlotIds;
        }
        
        [DataContract]
        private class ClearFavouritesPayload
        {
            [DataMember(Name = "customerEMail")]
            public string Email;
        }
    }
}
