/*
 * A status filter toggle; its Color is System.Drawing.Color, not Unity's.
 */
using System.Drawing;

namespace BraviLor.Scripts.Models.Property
{
    public class PlotStatusFilter
    {
        private bool _isOn;

        public bool IsOn;
        public string FilterName { get; set; }
        public int Status { get; set; }
        public Color Color { get; set; }
    }
}
