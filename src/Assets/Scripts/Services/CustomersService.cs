/*
 * Registers a new customer with the backend by posting the name, surname and email as JSON, with
 * the caller's key in a Registration-Key header. The outcome reaches the caller in two ways: an
 * HTTP error status becomes an unsuccessful result that carries the response body, while a
 * transport or serialization exception is logged and rethrown.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Customer;
using BraviLor.Scripts.ViewModels;
using Debug = System.Diagnostics.Debug;

namespace BraviLor.Scripts.Services
{
    public interface ICustomerService
    {
        Task<CreateCustomerApiResult> CreateCustomer(string email, string name, string surname,
            string developmentRegistrationKey);
    }

    public class CustomersService : ICustomerService
    {
        private readonly SettingsService _settingsService;

        public CustomersService(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }
        
        public async Task<CreateCustomerApiResult> CreateCustomer(string email, string name, string surname,
            string developmentRegistrationKey)
        {
            // The base URL is read from the settings on every call, so a change to the app
            // settings applies to the next request.
            var requestUriString = _settingsService.AppSettings.ApiUrl + Constants.Routes.CreateCustomer;

            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentRegistrationKey);
            
            try
            {
                var payload = new CustomerServicePayload
                {
                    name = name,
                    surname = surname,
                    eMail = email
                };
                            
                var serializedObject = JsonConvert.SerializeObject(payload);
            
                var response = await webClient.PostAsync(requestUriString,
                    new StringContent(serializedObject, Encoding.UTF8, "application/json"));
            
                // Any status outside 200–299 counts as failure; the server's body text becomes
                // ErrorMessage and Message is left empty.
                if (!response.IsSuccessStatusCode)
                {
                    return new CreateCustomerApiResult()
                    {
                        IsSuccessful = false,
                        Message = "",
                        ErrorMessage = await response.Content.ReadAsStringAsync(),
                    };
                }
                
                return new CreateCustomerApiResult()
                {
                    IsSuccessful = true,
                    Message = "Customer created",
                    ErrorMessage = "",
                };
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                // Rethrowing keeps the original stack trace, so callers must handle network
                // failures themselves; only HTTP error statuses are turned into a result object.
                throw;
            }
        }

        /// <summary>
        /// Newtonsoft.Json honours the DataContract attributes, so only these fields are written,
        /// under the listed names; eMail goes out as "email".
        /// </summary>
        [DataContract]
        private class CustomerServicePayload
        {
            [DataMember(Name = "name")]
            public string name;
            
            [DataMember(Name = "surname")]
            public string surname;
            
            [DataMember(Name = "email")]
            public string eMail;
        }
    }
}
