/*
 * A plot type whose metric or imperial choice is pushed into every Dimension it holds, so the type
 * and its dimensions show the same unit system. Both the IsMetric setter and the Dimensions setter
 * run the sync, so the order in which they are set does not matter.
 */
using System.Collections.Generic;

namespace BraviLor.Scripts.Models.Property
{
    public class PlotType
    {
        public int Id;
        public string Name { get; set; }
        public List<PlotAsset> Assets { get; set; }

        private bool _isMetric = true;

        public bool IsMetric
        {
            get => _isMetric;
            set
            {
                _isMetric = value;
                SetIsMetricToDimensionListElements(_isMetric);
            }
        }

        private void SetIsMetricToDimensionListElements(bool value)
        {
            // Dimensions added to the list later with Add are not synced; only a whole-list
            // assignment or a new IsMetric value updates them.
            if (Dimensions == null)
                return;

            foreach (var dimension in Dimensions)
            {
                dimension.IsMetric = value;
            }
        }

        private List<Dimension> _dimensions;

        public List<Dimension> Dimensions
        {
            get
            {
                return _dimensions;
            }
            set
            {
                _dimensions = value;
                SetIsMetricToDimensionListElements(_isMetric);
            }
        }

        public string ImperialArea { get; set; }
        public string MetricArea { get; set; }
        /// <summary>
        /// Picks the area string for the current unit, which is metric by default.
        /// </summary>
        public string Area => _isMetric ? MetricArea : ImperialArea;
        public string Description { get; set; }
        public int NumberBeds { get; set; }
        public string BedsDescription { get; set; }
        public bool HasPrintAsset { get; set; }
        public CachedAsset PrintPdfAsset { get; set; }
        public string Disclaimer { get; set; }

        private bool _isInFilter = true;
    }
}
