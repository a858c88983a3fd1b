/*
 * Describes the API shape of a plot container tree, made of containers, their interactive regions
 * and nested child containers. The extension method turns that tree recursively into PlotContainer
 * objects. Each child gets its Parent link, and each region is copied into the container's
 * interactive asset. The container type name is mapped onto the PlotContainerTypes enum, with
 * Siteplan as the fallback.
 */
using System.Collections.Generic;
using System.Linq;
using BraviLor.Scripts.Models.Property;

namespace BraviLor.Scripts.Models.ApiModel
{
    /// <summary>
    /// One node of the container tree. PlotContainers holds its child nodes in the same shape.
    /// </summary>
    public class PlotContainerApiResultModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string InteractiveAssetURI { get; set; }
        public string CgiAssetURI { get; set; }
        public string EmailPdfUrl { get; set; }
        public int FloorNumber { get; set; }
        public bool IsZoomEnabled { get; set; }
        public List<int> PlotIds { get; set; }
        public PlotContainerTypeApiResultModel PlotContainerType { get; set; }
        public List<InteractiveRegionApiResultModel> InteractiveRegions { get; set; }
        public List<PlotContainerApiResultModel> PlotContainers { get; set; }
    }

    /// <summary>
    /// A rectangle on a container's interactive asset, given by a start point and a size.
    /// IsTargetAContainer and TargetId are copied through to the model unchanged.
    /// </summary>
    public class InteractiveRegionApiResultModel
    {
        public int Id { get; set; }
        public int PlotContainerId { get; set; }
        public double StartX { get; set; }
        public double StartY { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool IsTargetAContainer { get; set; }
        public int TargetId { get; set; }
    }

    public class PlotContainerTypeApiResultModel
    {
        public string Name { get; set; }
    }
    
    public static class PlotContainerApiResultModelExtension
    {
        /// <summary>
        /// PlotContainerType, PlotIds, InteractiveRegions and PlotContainers must all be non-null.
        /// PlotIds goes into a List constructor and the others are dereferenced or iterated.
        /// </summary>
        public static PlotContainer FromApi(this PlotContainerApiResultModel input)
        {
            var plotContainer = new PlotContainer();
            plotContainer.Id = input.Id;
            plotContainer.Name = input.Name;
            // Number is filled from Name, so both hold the same string.
            plotContainer.Number = input.Name;
            plotContainer.Type = ConvertStringToPlotType(input.PlotContainerType.Name);
            plotContainer.CGIAsset = new PlotAsset()
            {
                Asset = new CachedAsset()
                {
                    DownloadUrl = input.CgiAssetURI
                }
            };
            plotContainer.EmailPdf = new CachedAsset()
            {
                DownloadUrl = input.EmailPdfUrl
            };
            plotContainer.IsZoomEnabled = input.IsZoomEnabled;
            plotContainer.FloorNumber = input.FloorNumber;
            // PlotIds is copied into a new list, so the container does not share the API model's
            // list.
            plotContainer.SubPlotIds = new List<int>(input.PlotIds);
            plotContainer.InteractiveAsset = new PlotAsset()
            {
                Asset = new CachedAsset()
                {
                    DownloadUrl = input.InteractiveAssetURI
                },
                Regions = new List<InteractiveRegion>()
            };

            // Every API region becomes one InteractiveRegion and is added, in order, to the
            // Regions list created just above.
            var interactiveRegions = input.InteractiveRegions.ConvertAll<InteractiveRegion>(InteractiveRegionApiToModel).ToList();
            interactiveRegions.ForEach(region => plotContainer.InteractiveAsset.Regions.Add(region));

            plotContainer.SubPlotContainers = new List<PlotContainer>();

            // Converts children depth-first. Each child's whole subtree is built before its Parent
            // is set to this container.
            foreach (var plotContainerApi in input.PlotContainers)
            {
                var subPlotContainer = plotContainerApi.FromApi();
                subPlotContainer.Parent = plotContainer;
                plotContainer.SubPlotContainers.Add(subPlotContainer);
            }

            return plotContainer;
        }

        private static InteractiveRegion InteractiveRegionApiToModel(this InteractiveRegionApiResultModel input)
        {
            InteractiveRegion interactiveRegion = new InteractiveRegion()
            {
                PositionX = input.StartX,
                PositionY = input.StartY,
                Width = input.Width,
                Height = input.Height,
                IsTargetAContainer = input.IsTargetAContainer,
                TargetId = input.TargetId
            };

            return interactiveRegion;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other text, including null, falls to the
        /// default and becomes Siteplan, so "site" also maps to Siteplan.
        /// </summary>
        private static PlotContainerTypes ConvertStringToPlotType(string plotType)
        {
            switch (plotType)
            {
                case "Site":
                    return PlotContainerTypes.Siteplan;
                case "Block":
                    return PlotContainerTypes.Block;
                case "Block Floor":
                    return PlotContainerTypes.BlockFloor;
                case "Master Plan":
                    return PlotContainerTypes.Masterplan;
                default:
                    return PlotContainerTypes.Siteplan;
            }
        }
    }
}
