/*
 * Map point of interest built by the local-area converter. It holds position, anchor, category and
 * address, plus route state such as transport-route mode, estimated time and estimated distance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraviLor.Scripts.Models.LocalArea
{
    public class PointOfInterest
    {
        public PortablePoint Location { get; set; }
        public PortablePoint AnchorPortablePoint { get; set; }
        public bool IsOpen { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The converter starts this as an empty list rather than null.
        /// </summary>
        public List<DevelopmentDistanceData> DevelopmentDistanceList { get; set; }
        public bool IsDevelopmentPoi { get; set; }
        public string CategoryId { get; set; }
        /// <summary>
        /// This is a Unity Color, while the category itself stores its colour as a string; the
        /// converter does not fill it.
        /// </summary>
        public Color CategoryColor { get; set; }
        public string Icon { get; set; }

        private string _address;
        /// <summary>
        /// Address and the route properties below only read and write their backing fields, with no
        /// checks or change notification.
        /// </summary>
        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }

        private bool _isInTransportRouteMode;
        public bool IsInTransportRouteMode
        {
            get
            {
                return _isInTransportRouteMode;
            }
            set
            {
                _isInTransportRouteMode = value;
            }
        }

        private string _estimatedTime;
        public string EstimatedTime
        {
            get
            {
                return _estimatedTime;
            }
            set
            {
                _estimatedTime = value;
            }
        }

        private string _estimatedDistance;
        public string EstimatedDistance
        {
            get
            {
                return _estimatedDistance;
            }
            set
            {
                _estimatedDistance = value;
            }
        }
    }
}
