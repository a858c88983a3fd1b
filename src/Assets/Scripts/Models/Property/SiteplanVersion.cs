namespace BraviLor.Scripts.Models.Property
{
    /// <summary>
    /// Declares no members, so the only named state is the default value 0.
    /// </summary>
    public enum SiteplanVersion
    {
    }
}
