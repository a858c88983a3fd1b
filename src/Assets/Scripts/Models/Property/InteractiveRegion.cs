/*
 * A rectangle given by position and size that points at a target id, and optionally at a Plot.
 */
namespace BraviLor.Scripts.Models.Property
{
    public class InteractiveRegion
    {
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool IsTargetAContainer { get; set; }
        public int TargetId { get; set; }

        private Plot _targetPlot;
        public Plot TargetPlot;

        /// <summary>
        /// Field-by-field copy: the new region can change on its own, but TargetPlot still refers
        /// to the same Plot object.
        /// </summary>
        public InteractiveRegion Clone()
        {
            var region = new InteractiveRegion
            {
                TargetId = TargetId,
                PositionX = PositionX,
                PositionY = PositionY,
                Height = Height,
                Width = Width,
                IsTargetAContainer = IsTargetAContainer,
                TargetPlot = TargetPlot,
            };
            return region;
        }
    }
}
