/*
 * Turns an API menu tree into a NavigationItem tree by converting each node, then recursing into
 * its SubNodes and linking every child back through Parent. The numeric Type decides what extra
 * data a node gets: folders gain a first child built from their first file, assets and web assets
 * get a CachedAsset holding a download URL, and room planners copy their configuration keys. The
 * input's Assets and SubNodes lists must be non-null, because they are read without checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BraviLor.Scripts.Models.ApiModel
{
    public static class MenuItemApiResultModelExtension
    {
        public static NavigationItem FromApi(this MenuItemApiResultModel model)
        {
            var navigationItem = new NavigationItem();

            navigationItem.Id = model.Id;
            navigationItem.Name = model.Name;
            // Enum.Parse on the number's text accepts any integer, so Type 3 becomes the enum
            // value 3 even if no member is declared for it.
            navigationItem.Type = (NavigationItemType)Enum.Parse(typeof(NavigationItemType), model.Type.ToString());
            navigationItem.MappedItemId = model.MappedItemId.GetValueOrDefault();
            navigationItem.IsHomeView = model.IsTabletHomeView;
            navigationItem.Order = model.Order;
            navigationItem.SubNodes = new List<NavigationItem>();

            if (navigationItem.Type == NavigationItemType.Folder)
            {
                // Original Folder Node
                var assetNode = model.Assets.FirstOrDefault();
                if (assetNode != null)
                {
                    var assetSubFolder = new NavigationItem
                    {
                        Type = NavigationItemType.Asset,
                        Order = assetNode.Order,
                        Id = assetNode.AssetId,
                        Name = RemoveNameExtensions(assetNode.Name),
                        Asset = new CachedAsset()
                        {
                            DownloadUrl = assetNode.FileUrl
                        },
                        Parent = navigationItem
                    };
                    navigationItem.SubNodes.Add(assetSubFolder);
                }
            }
            if (navigationItem.Type == NavigationItemType.Asset)
            {
                // Original Internal/External Asset Node
                var asset = model.Assets.FirstOrDefault();
                // An asset node without any file stops the whole conversion with an exception
                // naming the node.
                if (asset != null)
                {
                    navigationItem.Asset = new CachedAsset()
                    {
                        DownloadUrl = asset.FileUrl
                    };
                }
                else { throw new Exception(string.Format("Asset with name {0} doesn't have associated file", navigationItem.Name)); }
            }
            if (navigationItem.Type == NavigationItemType.WebAsset)
            {
                navigationItem.Type = NavigationItemType.WebAsset;
                navigationItem.Asset = new CachedAsset()
                {
                    DownloadUrl = model.WebAssetUri
                };
            }

            if (navigationItem.Type == NavigationItemType.RoomPlanner)
            {
                // A new list is made, so later changes to the API model's keys don't reach the
                // navigation item.
                navigationItem.Keys = new List<string>(model.ConfigurationKeys);
            }

            foreach (var subNode in model.SubNodes)
            {
                var subNavigationItem = FromApi(subNode);
                navigationItem.SubNodes.Add(subNavigationItem);
                // The child's Parent is assigned here because the recursive call has no reference
                // to its caller.
                subNavigationItem.Parent = navigationItem;
            }

            return navigationItem;
        }

        /// <summary>
        /// Removes the extension from a file name.
        /// If the file name doesn't have an extension, then the method returns the same file name.
        /// </summary>
        /// <param name="name">The file name to remove the extension.</param>
        /// <returns></returns>
        private static string RemoveNameExtensions(string name)
        {
            // Only the last extension is removed, e.g. "plan.v2.pdf" gives "plan.v2"; any
            // directory part is dropped too, and a name without an extension comes back unchanged.
            if (Path.HasExtension(name))
            {
                return Path.GetFileNameWithoutExtension(name);
            }
            else
            {
                return name;
            }
        }
    }
}
