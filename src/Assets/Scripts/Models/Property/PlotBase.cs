/*
 * Id, number and name shared by plots and containers; IsInFilterBoundary starts true.
 */
namespace BraviLor.Scripts.Models.Property
{
    public class PlotBase
    {
        public int Id { get; set; }
        public string Number { get; set; }

        public string Name { get; set; }
        public bool IsInFilterBoundary { get => _isInFilterBoundary; set => _isInFilterBoundary = value; }

        private bool _isInFilterBoundary = true;
    }
}
