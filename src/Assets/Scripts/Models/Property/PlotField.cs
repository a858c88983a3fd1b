/*
 * App-side custom field of a plot: id, display name, text value and currency flag.
 */
namespace BraviLor.Scripts.Models.Property
{
    public class PlotField
    {
        public int CustomFieldId { get; set; }
        public string DisplayName { get; set; }
        public string FieldValue { get; set; }
        public bool DisplaysCurrency { get; set; }
    }
}
