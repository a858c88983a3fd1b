namespace BraviLor.Scripts.Models
{
    /// <summary>
    /// Kinds of entries a navigation item can open.
    /// </summary>
    public enum NavigationItemType
    {
        Asset,
        Folder,
        WebAsset,
        RoomPlanner,
        Siteplan,
        Masterplan,
        Siteplan3d,
        Availability,
        LocalArea,
        Gallery
    }
}
