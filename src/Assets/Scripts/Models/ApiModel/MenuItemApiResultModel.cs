/*
 * API menu node that nests child nodes in SubNodes and attached files in Assets; Type is a number
 * that is later parsed into NavigationItemType.
 */
using System;
using System.Collections.Generic;

namespace BraviLor.Scripts.Models.ApiModel
{
    public class MenuItemApiResultModel
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public string Name { get; set; }
        public string WebAssetUri { get; set; }
        public int Type { get; set; }
        public string NodeType { get; set; }
        public List<MenuItemApiResultModel> SubNodes { get; set; }
        public List<AssetApiResultModel> Assets { get; set; }
        public int? MappedItemId { get; set; }
        public bool IsTabletHomeView { get; set; }

        public int Order { get; set; }
        /// <summary>
        /// Initialised to an empty list, so a freshly constructed node has keys to copy rather than
        /// null.
        /// </summary>
        public List<string> ConfigurationKeys { get; set; } = new List<string>();
    }
}
