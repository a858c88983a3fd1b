/*
 * A plot that derives its shown price, currency and location text from its status and from the
 * chain of PlotContainer parents above it. Price and currency text appear only when StatusName is
 * exactly "Available"; any other status shows the status name instead. Floor and location lookups
 * walk Parent links upward, and PlotContainer sets those links when plots are assigned to its
 * SubPlots.
 */
using BraviLor.Scripts.Client;
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace BraviLor.Scripts.Models.Property
{
    public class Plot : PlotBase
    {
        public List<int> LightID;
        private double _price;
        private int _helpedToBuyPrice;

        public string Title { get; set; }
        public int StoreyCount { get; set; }
        public int BaseStorey { get; set; }
        public PlotType Type { get; set; }

        public int Status { get; set; }
        public string StatusName { get; set; }
        public string Description { get; set; }
        public List<PlotAsset> PlotSpecificAssets { get; set; }
        public List<PlotAsset> PlotReferenceAssets { get; set; }
        public List<PlotField> CustomFields { get; set; }

        public string PriceText
        {
            get
            {
                // E.g. status "Available" with currency "£" and price 250000 gives "£250,000" (N0
                // rounds to whole units and uses the current culture's separators); price 0 gives
                // "-", and any other status returns its name.
                if (StatusName == "Available")
                {
                    if (Price != 0)
                    {
                        return $"{Currency}{Price:N0}";
                    }

                    return "-";
                }
                else
                    return StatusName;
            }
        }
        public Visibility PriceVisibility
        {
            get
            {
                // This depends only on Price, not on status, so a plot with any other status and a
                // price is still Visible.
                if (Price == 0)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
        public bool IsSetIsFavouritedShouldFireAnalyticsAndSaveToBackend { get; set; } = true;


        public double Price { get; set; }

        public int HelpedToBuyPrice { get; set; }
        private string _currency;

        public string Currency
        {
            // Empty for any status but "Available"; RawCurrency is a separate property with no
            // such rule.
            get => StatusName == "Available" ? _currency : "";
            set => _currency = value;
        }

        public string RawCurrency { get; set; }

        private string _helpedToBuyPriceCurrency;

        public string HelpedToBuyPriceCurrency
        {
            get => StatusName == "Available" ? _helpedToBuyPriceCurrency : "";
            set => _helpedToBuyPriceCurrency = value;
        }
        public string Location => GetLocationText(" / ");

        public string GetLocationText(string separator)
        {
            // Returns the name of the nearest ancestor that is not a BlockFloor and has a parent
            // of its own, so the root is never named; e.g. plot → floor → "Block A" → root gives
            // "Block A", and no match gives an empty string.
            var text = "";
            var parent = Parent;
            while (parent != null)
            {
                if (parent.Type != PlotContainerTypes.BlockFloor && parent.Parent != null)
                {
                    text = string.IsNullOrEmpty(text) ? parent.Name : text + separator + parent.Name;
                    return text;
                }

                parent = parent.Parent;
            }
            return text;
        }

        public string ParentBuildingFloor
        {
            get {
                // The nearest BlockFloor ancestor's floor number as text, or "-" if there is none.
                var parent = Parent;
                while (parent != null)
                {
                    if (parent.Type == PlotContainerTypes.BlockFloor)
                    {
                        return parent.FloorNumber.ToString();
                    }

                    parent = parent.Parent;
                }
                return "-";
            }
        }

        public string ParentFloorName
        {
            get
            {
                // Same upward walk as ParentBuildingFloor, but returns the floor's name.
                var parent = Parent;
                while (parent != null)
                {
                    if (parent.Type == PlotContainerTypes.BlockFloor)
                    {
                        return parent.Name;
                    }

                    parent = parent.Parent;
                }
                return "-";
            }
        }

        public PlotContainer Parent { get; set; }
        private bool? _isFavorited = false;
    }
}
