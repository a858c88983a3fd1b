/*
 * Unity colours for the tablet layout: primary, secondary, top bar and text.
 */
using UnityEngine;

namespace BraviLor.Scripts.Models
{
    public class TabletModeTheme
    {
        public Color Primary { get; set; }
        public Color Secondary { get; set; }
        public Color TopBar { get; set; }
        public Color Text { get; set; }
    }
}
