/*
 * A single toggleable plot-status filter; only IsOn raises change notifications, and
 * FilterViewModel listens for them.
 */
using UnityEngine;

namespace BraviLor.Scripts.ViewModels
{
    public class PlotStatusFilter : ViewModel<PlotStatusFilter>
    {
        public string FilterName { get; set; }
        public int Status { get; set; }
        
        private bool _isOn;
        public bool IsOn
        {
            get => _isOn;
            set => SetProperty(ref _isOn, value);
        }

        public Color Color { get; set; }
    }
}
