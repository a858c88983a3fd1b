/*
 * Menu colours, stroke and logo; MenuLogo starts as a new CachedAsset, while Stroke stays null
 * until it is set.
 */
using UnityEngine;

namespace BraviLor.Scripts.Models
{
    public class MenuTheme
    {
        public Color Primary { get; set; }
        public Color Secondary { get; set; }
        public Color Text { get; set; }
        public Color SelectedText { get; set; }
        public CachedAsset MenuLogo { get; set; } = new CachedAsset();
        public Stroke Stroke { get; set; }
    }
}
