/*
 * A named, ordered media asset of a plot, optionally interactive with regions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BraviLor.Scripts.Utilities;

namespace BraviLor.Scripts.Models.Property
{
    public class PlotAsset
    {
        private ObservableCollection<InteractiveRegion> _regions;
        public string Name { get; set; }
        public int Order { get; set; }
        public CachedAsset Asset { get; set; }
        /// <summary>
        /// Reads Asset.CachedUrl directly, so Asset must be set first.
        /// </summary>
        public bool IsVideo => Asset.CachedUrl.IsMovie();
        public bool IsInteractive { get; set; }
        public List<InteractiveRegion> Regions { get; set; }

        public PlotAsset Clone()
        {
            // Shallow copy: Asset is shared, and Regions is a new list holding the same
            // InteractiveRegion objects; a null list stays null.
            return new PlotAsset()
            {
                Name = Name,
                Order = Order,
                Asset = Asset,
                IsInteractive = IsInteractive,
                Regions = Regions == null ? null : new List<InteractiveRegion>(Regions)
            };
        }
    }
}
