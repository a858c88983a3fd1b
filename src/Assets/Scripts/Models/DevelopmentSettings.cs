/*
 * Per-development display options: a currency string and two default behaviour toggles.
 */
namespace BraviLor.Scripts.Models
{
    public class DevelopmentSettings
    {
        public string Currency { get; set; }
        public bool ShouldAvailabilityListsOpenPlotDetail { get; set; }
        public bool IsDefaultLocalAreaToggleStatusOn { get; set; }
    }
}
