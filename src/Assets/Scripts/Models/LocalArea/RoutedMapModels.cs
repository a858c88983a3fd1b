/*
 * Route data from a start point, and a plain two-number point.
 */
namespace BraviLor.Scripts.Models.LocalArea
{
    public class DevelopmentDistanceData
    {
        public PointOfInterest StartPoint { get; set; }
        public string Length { get; set; }
        public string Time { get; set; }
        public string RouteIcon { get; set; }
    }

    public class PortablePoint
    {
        public PortablePoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// The local-area converter puts latitude in x and longitude in y.
        /// </summary>
        public double x;
        public double y;
    }
}
