/*
 * Two extra Unity theme colours: one for media backgrounds, one for interactive regions.
 */
using UnityEngine;

namespace BraviLor.Scripts.Models
{
    public class AdditionalThemeProperties
    {
        public Color MediaBackground { get; set; }
        public Color InteractiveRegion { get; set; }

    }
}
