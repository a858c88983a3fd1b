/*
 * API point of interest; latitude and longitude are strings that the converter parses with
 * invariant culture.
 */
namespace BraviLor.Scripts.Models.ApiModel
{
    public class PoiApiResultModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int CategoryId { get; set; }
        public string Address { get; set; }
    }
}
