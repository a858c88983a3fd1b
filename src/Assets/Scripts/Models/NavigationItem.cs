/*
 * A node in a tree of navigation items. Each node has an optional cached asset, an order, a file
 * size and a type, and links to its children and its parent.
 */
using System;
using System.Collections.Generic;

namespace BraviLor.Scripts.Models
{
    [Serializable]
    public class NavigationItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime ModificationDate { get; set; }
        public CachedAsset Asset { get; set; }
        
        [NonSerialized] private List<NavigationItem> _subNodes;
        public int Order { get; set; }
        public int FileSize { get; set; }
        public NavigationItemType Type { get; set; }
        
        public List<NavigationItem> SubNodes
        {
            get => _subNodes;
            // Assigning a list sets each child's Parent to this node. The list is walked at once,
            // so assigning null throws, and items added to the list later get no Parent.
            set
            {
                _subNodes = value;
                
                foreach (var node in _subNodes)
                {
                    node.Parent = this;
                }
            }
        }
        
        public NavigationItem Parent { get; set; }
        public bool IsDeleted { get; set; }
        public int MappedItemId { get; set; }
        public bool IsHomeView { get; set; }
        public List<string> Keys { get; set; }
        public NavigationItem LastVisited { get; set; }

        public NavigationItem()
        {
            // Items default to the Asset type until it is set otherwise.
            Type = NavigationItemType.Asset;
        }
    }
}
