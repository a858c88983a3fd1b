/*
 * Converts a 3D site plan API result into Siteplan3D. It copies the id, the scene name and the
 * master-plan flag, and wraps SitePlanUri as the download URL of a new CachedAsset.
 */
using BraviLor.Scripts.Models.Property;

namespace BraviLor.Scripts.Models.ApiModel
{
    public static class ThreeDSiteplanExtension
    {
        public static Siteplan3D FromApi(this ThreeDSitePlanApiResultModel input)
        {
            Siteplan3D siteplan3D = new Siteplan3D();
            siteplan3D.Id = input.Id;
            siteplan3D.Asset = new CachedAsset()
            {
                DownloadUrl = input.SitePlanUri
            };
            siteplan3D.IsMasterPlan = input.IsMasterPlan;
            siteplan3D.SceneName = input.SceneName;
            return siteplan3D;
        }
    }
}
