namespace BraviLor.Scripts.Models.ApiModel
{
    /// <summary>
    /// The plot attribute a listing column shows. CustomPlotField goes with CustomPlotFieldId.
    /// </summary>
    public enum PlotListingPropertyType
    {
        PlotNumber,
        Name,
        Description,
        PlotTypeDescription,
        Price,
        Location,
        Area,
        Floor,
        Storey,
        BaseStorey,
        NumberOfBeds,
        CustomPlotField
    }
}
