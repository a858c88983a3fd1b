namespace BraviLor.Scripts.Client
{
    public struct BasicGeoposition
    {
        public double Latitude;
        public double Longitude;
    }
}
