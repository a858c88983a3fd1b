/*
 * API custom field of a plot, with a display name, a text value and a currency flag.
 */
namespace BraviLor.Scripts.Models.ApiModel
{
    public class PlotFieldApiResultModel
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public string FieldValue { get; set; }
        public bool DisplaysCurrency { get; set; }
    }
}
