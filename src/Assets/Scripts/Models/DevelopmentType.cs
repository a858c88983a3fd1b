namespace BraviLor.Scripts.Models
{
    /// <summary>
    /// Distinguishes a single development from a development group.
    /// </summary>
    public enum DevelopmentType
    {
        Development,
        DevelopmentGroup
    }
}
