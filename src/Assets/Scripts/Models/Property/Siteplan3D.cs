/*
 * A 3D site plan entry: its asset, scene name, id, master-plan flag and version.
 */
namespace BraviLor.Scripts.Models.Property
{
    public class Siteplan3D
    {
        public CachedAsset Asset { get; set; }
        public string SceneName { get; set; }
        public int Id { get; set; }
        public bool IsMasterPlan { get; set; }
        public SiteplanVersion Version { get; set; }
    }
}
