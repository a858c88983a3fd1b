namespace BraviLor.Scripts.Models.Property
{
    /// <summary>
    /// Plot walks its parents looking for BlockFloor to get its floor name and number.
    /// </summary>
    public enum PlotContainerTypes
    {
        Siteplan,
        Block,
        BlockFloor,
        Masterplan
    }
}
