/*
 * Unity colours and stroke for the wall layout; Stroke is null until it is assigned.
 */
using UnityEngine;

namespace BraviLor.Scripts.Models
{
    public class WallModeTheme
    {
        public Color Primary { get; set; }
        public Color Secondary { get; set; }
        public Color ToolbarPrimary { get; set; }
        public Color ToolbarSecondary { get; set; }
        public Color Text { get; set; }
        public Stroke Stroke { get; set; }
    }
}
