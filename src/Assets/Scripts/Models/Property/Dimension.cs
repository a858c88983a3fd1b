/*
 * A plot-type dimension whose displayed text follows its metric flag.
 */
namespace BraviLor.Scripts.Models.Property
{
    public class Dimension
    {
        public string Description { get; set; }

        public string SelectedDimension
        {
            get
            {
                // E.g. metric "3.2 x 4.1" with a disclaimer gives "3.2 x 4.1 (*)"; a null chosen
                // value yields just the marker or an empty string.
                var value = IsMetric ? MetricDimensions : ImperalDimensions;
                value += HasDisclaimer ? " (*)" : "";
                return value;
            }
        }

        public string MetricDimensions { get; set; }
        public string ImperalDimensions { get; set; }
        public bool HasDisclaimer { get; set; }
        public int Order { get; set; }
        public bool IsMetric { get; set; } = true;

        public bool IsTotal { get; set; }
    }
}
