/*
 * Posts an email request to the web API for plot or site-plan ids addressed to one recipient, and
 * reports success as a bool. SendEmail builds a SendEmailPayload, serializes it to JSON and posts
 * it with the development's registration key in a request header.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.Services
{
    public interface ISendEmailService
    {
    }

    public class SendEmailService : ISendEmailService
    {
        private readonly SettingsService _settingsService;

        public SendEmailService(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public async System.Threading.Tasks.Task<bool> SendEmail(DevelopmentInfo developmentInfo, string recipient,
            string name, string surname, int[] ids, bool isSitePlan)
        {
            var url = _settingsService.AppSettings.ApiUrl + Constants.Routes.SendEMail;

            // The ids go into exactly one list: when isSitePlan is true they fill SiteplanIds and
            // PlotIds stays empty, and when it is false the reverse holds. CC and Bcc are left
            // null.
            var data = new SendEmailPayload
            {
                Name = name,
                Surname = surname,
                PlotIds = isSitePlan ? new int[] { } : ids,
                SiteplanIds = isSitePlan ? ids : new int[] { },
                MailType = 1,
                To = new[]
                {
                    recipient
                },
                DevelopmentId = developmentInfo.Id
            };

            var webClient = new HttpClient();
            webClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                var response = await webClient.PostAsync(url, content);
                // Only status 200 counts as success, so other success codes such as 201 or 204
                // return false.
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                // Network and serialization errors are swallowed and reported as false, unlike the
                // loader services, which rethrow.
                Debug.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// The DataMember names set the camelCase JSON keys, which Json.NET honours for
        /// DataContract types.
        /// </summary>
        [DataContract]
        private class SendEmailPayload
        {
            [DataMember(Name = "developmentId")]
            public int DevelopmentId;

            [DataMember(Name = "plotIds")]
            public int[] PlotIds;

            [DataMember(Name = "sitePlanIds")]
            public int[] SiteplanIds;

            [DataMember(Name = "mailType")]
            public int MailType;

            [DataMember(Name = "to")]
            public string[] To;

            [DataMember(Name = "cc")]
            public string[] CC;

            [DataMember(Name = "bcc")]
            public string[] Bcc;

            [DataMember(Name = "name")]
            public string Name;

            [DataMember(Name = "surname")]
            public string Surname;
        }
    }
}
