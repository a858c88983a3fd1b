/*
 * Holds the API shape of a 3D site plan: a scene URI, an optional size, a scene name, a version
 * and a master-plan flag.
 */
namespace BraviLor.Scripts.Models.ApiModel
{
    public class ThreeDSitePlanApiResultModel
    {
        public int Id { get; set; }
        public string SitePlanUri { get; set; }
        public long? SitePlanSize { get; set; }
        public string SceneName { get; set; }
        public string Version { get; set; }
        public bool IsMasterPlan { get; set; }
    }
}
