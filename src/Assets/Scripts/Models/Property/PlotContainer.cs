/*
 * A node in a tree of plot containers that owns plots and child containers. Its SubPlots setter
 * links each plot back to it, and the extension methods walk the tree depth-first.
 */
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace BraviLor.Scripts.Models.Property
{
    public class PlotContainer : PlotBase
    {
        private List<Plot> _subPlots;
        public List<Plot> AllSubPlots { get; set; }
        public List<PlotContainer> SubPlotContainers { get; set; }
        public List<int> SubPlotIds { get; set; }
        public List<PlotContainer> ReversedSubContainers { get; set; }
        public List<Plot> SubPlots
        {
            get
            {
                return _subPlots;
            }
            set
            {
                // Assigning a list points every plot's Parent at this container; a null list
                // throws, and plots added to the list later are not linked.
                _subPlots = value;
                foreach (var plot in _subPlots)
                {
                    plot.Parent = this;
                }
            }
        }

        public PlotContainer Parent { get; set; }
        public PlotContainerTypes Type { get; set; }
        public PlotAsset InteractiveAsset { get; set; }
        public PlotAsset CGIAsset { get; set; }
        public CachedAsset EmailPdf { get; set; }
        /// <summary>
        /// EmailPdf must be non-null; this is true only when its cached URL is non-empty.
        /// </summary>
        public bool HasPdf => !string.IsNullOrEmpty(EmailPdf.CachedUrl);
        public int FloorNumber { get; set; }
        public bool IsZoomEnabled { get; set; }
    }
    public static class PlotContainerExtension
    {
        public static IEnumerable<PlotContainer> AllSubContainers(this PlotContainer root)
        {
            if (root == null) yield break;

            // Pre-order: the root comes first, then each child's subtree in list order, e.g. A
            // with children B (which has child D) and C yields A, B, D, C; results are produced
            // lazily.
            yield return root;

            if (root.SubPlotContainers == null) yield break;

            foreach (var child in root.SubPlotContainers.SelectMany(AllSubContainers))
                yield return child;
        }

        public static IEnumerable<Plot> AllSubPlots(this PlotContainer container)
        {
            if (container == null) yield break;

            foreach (var subContainer in container.AllSubContainers())
            {
                // Every visited container must have a non-null SubPlots list.
                foreach (var containerSubPlot in subContainer.SubPlots)
                    yield return containerSubPlot;
            }
        }
    }
}
