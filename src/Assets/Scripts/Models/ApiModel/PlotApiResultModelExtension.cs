/*
 * Turns an API plot result into the app's Plot model. Along the way it also converts the nested
 * plot type, its dimensions, its assets and its custom fields. The plot's FromApi sets RawCurrency
 * before it converts the custom fields, because currency-flagged field values take that currency
 * as a prefix. The plot type's FromApi appends a synthetic "Total" dimension when an area is
 * present and then sorts all dimensions by Order.
 */
using System.Collections.Generic;
using System.Linq;
using BraviLor.Scripts.Models.Property;

namespace BraviLor.Scripts.Models.ApiModel
{
    public static class PlotApiResultModelExtension
    {
        public static Plot FromApi(this PlotApiResultModel model)
        {
            Plot plot = new Plot();
            plot.Id = model.Id;
            plot.Price = model.Price;
            // RawCurrency and Currency start out with the same value. RawCurrency is the one the
            // custom field converter reads.
            plot.RawCurrency = model.Currency;
            plot.Currency = model.Currency;
            plot.HelpedToBuyPrice = model.HelpedToBuy;
            plot.HelpedToBuyPriceCurrency = model.HelpedToBuyCurrency;
            plot.Name = model.Name;
            plot.Number = model.PlotNumber;
            plot.Title = model.Title;
            plot.Description = model.Description;
            // LightId is a comma-separated string and must not be null, or Split throws. Entries
            // are trimmed and any that do not parse are dropped, so " 3, x,5" gives [3, 5].
            var lightIdsStringList = model.LightId.Split(',').ToList();
            var lightIds = new List<int>();
            foreach (var s in lightIdsStringList)
            {
                var trimmedString = s.Trim();
                if (int.TryParse(trimmedString, out var lightId))
                {
                    lightIds.Add(lightId);
                }
            }

            plot.LightID = lightIds;
            // A list holding exactly one 0 becomes [1]. "0,0" stays as [0, 0], and an empty
            // LightId leaves an empty list, because the single empty entry fails to parse.
            if (plot.LightID.Count == 1)
            {
                if (plot.LightID[0] == 0)
                {
                    plot.LightID = new List<int>() { 1 };
                }
            }
           
            plot.Status = model.PlotStatusId;
            plot.StoreyCount = model.Storey;
            // ConvertAll needs both asset lists to be non-null. Every converted asset is
            // non-interactive and has no regions set.
            plot.PlotSpecificAssets =
                model.PlotSpecificAssets.ConvertAll(input => AssetApiToPlotAssetConverter(input));
            plot.PlotReferenceAssets =
                model.PlotReferenceAssets.ConvertAll(input => AssetApiToPlotAssetConverter(input));
            plot.Type = model.PlotType.FromApi();
           
            // A missing custom field list becomes an empty list, so later code can iterate without
            // a null check.
            if (model.CustomFields != null)
            {
                // The plot itself is passed in so that each field can read the RawCurrency
                // assigned above.
                plot.CustomFields = model.CustomFields?.ConvertAll(input =>
                    CustomFieldApiToModelConverter(input, plot));
            }
            else
            {
                plot.CustomFields = new List<PlotField>();
            }

            return plot;
        }

        private static PlotField CustomFieldApiToModelConverter(PlotFieldApiResultModel input, Plot plot)
        {
            PlotField field = new PlotField();
            field.DisplayName = input.DisplayName;
            field.DisplaysCurrency = input.DisplaysCurrency;
            
            var fieldValue = "";
            // For a currency field, an int value is formatted with N0 group separators in the
            // current culture. For example, currency "£" and value "250000" give "£250,000".
            // Values that are not ints, such as "250000.50", keep their text with only the prefix
            // added.
            if (field.DisplaysCurrency)
            {
                if (int.TryParse(input.FieldValue, out var result))
                {
                    fieldValue = plot.RawCurrency + result.ToString("N0");
                }
                else
                {
                    fieldValue = plot.RawCurrency + input.FieldValue;
                }
            }
            else
            {
                fieldValue = input.FieldValue;
            }

            field.FieldValue = fieldValue;
            field.CustomFieldId = input.Id;
            return field;
        }

        private static PlotAsset AssetApiToPlotAssetConverter(AssetApiResultModel input)
        {
            PlotAsset asset = new PlotAsset()
            {
                Name = input.Name,
                Asset = new CachedAsset()
                {
                    DownloadUrl = input.FileUrl
                },
                Order = input.Order,
                IsInteractive = false
            };

            return asset;
        }

        /// <summary>
        /// Builds a PlotType from its API model. Dimensions and Assets must be non-null lists, and
        /// a null Description becomes "".
        /// </summary>
        public static PlotType FromApi(this PlotTypeApiResultModel input)
        {
            PlotType type = new PlotType();
            type.Dimensions = input.Dimensions.ConvertAll(ConvertDimensionApiResultToDimension);
            type.Description = input.Description ?? "";
            type.Name = input.Name;
            type.Id = input.Id;
            type.NumberBeds = input.NumberOfBeds;
            type.MetricArea = input.MetricArea;
            type.ImperialArea = input.ImperialArea;
            // A PrintPdfAsset is always created, even when the URI is empty. HasPrintAsset is what
            // tells whether the URI is actually set.
            type.PrintPdfAsset = new CachedAsset()
            {
                DownloadUrl = input.PrintPdfURI
            };
            type.Disclaimer = input.DisclaimerText;
            type.HasPrintAsset = !string.IsNullOrEmpty(input.PrintPdfURI);
            type.Assets = input.Assets.ConvertAll(AssetApiToPlotAssetConverter);
            // A "Total" row is added when either area is present. MetricArea "90" with an empty
            // ImperialArea gives MetricDimensions "90 sq.m" and ImperalDimensions "".
            if (!string.IsNullOrEmpty(type.MetricArea) || !string.IsNullOrEmpty(type.ImperialArea))
            {
                var dimension = new Dimension()
                {
                    Description = "Total",
                    HasDisclaimer = false,
                    ImperalDimensions = string.IsNullOrEmpty(type.ImperialArea) ? "" : type.ImperialArea + " sq.ft",
                    MetricDimensions = string.IsNullOrEmpty(type.MetricArea) ? "" : type.MetricArea + " sq.m",
                    Order = 999,
                    IsTotal = true
                };
                type.Dimensions.Add(dimension);
            }

            // The sorted result is copied into a new list that replaces the original.
            type.Dimensions = new List<Dimension>(type.Dimensions.OrderBy(dimension => dimension.Order));
            return type;
        }

        private static Dimension ConvertDimensionApiResultToDimension(DimensionApiResultModel input)
        {
            Dimension dimension = new Dimension();
            dimension.Description = input.Name;
            dimension.MetricDimensions = input.MetricDimensions;
            dimension.ImperalDimensions = input.ImperialDimensions;
            dimension.Order = input.OrderValue;
            // A null Disclaimer counts as false.
            dimension.HasDisclaimer = input.Disclaimer.GetValueOrDefault();
            return dimension;
        }
    }
}
