/*
 * Six theme media slots, each a readonly field holding its own new CachedAsset, so the references
 * can't be replaced but each asset can still be filled in.
 */
namespace BraviLor.Scripts.Models
{
    public class ThemeAssets
    {
        public readonly CachedAsset BackgroundImage = new CachedAsset();
        public readonly CachedAsset WallBackgroundVideo = new CachedAsset();
        public readonly CachedAsset WallIdleVideo = new CachedAsset();
        public readonly CachedAsset TabletIdleVideo = new CachedAsset();
        public readonly CachedAsset WallLogo = new CachedAsset();
        public readonly CachedAsset TabletLogo = new CachedAsset();
    }
}
