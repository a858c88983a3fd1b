/*
 * API result pairing a development's numeric id with its registration key string.
 */
namespace BraviLor.Scripts.Models.ApiModel
{
    public class DevelopmentApiResult
    {
        public int DevelopmentId { get; set; }
        public string RegistrationKey { get; set; }
    }
}
