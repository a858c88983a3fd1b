// Stand-in for Unity's UnityEngine.Texture, Texture2D and Sprite (stubs/Unity): keep their sizes; LoadImage reads the real size of a PNG/JPEG.
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // As Unity: false for data that is no PNG/JPEG, and the texture becomes 8x8.
        public bool LoadImage(byte[] data)
        {
            ImageInfo? info = null;
            // ImageInfo also accepts BMP or GIF, which Unity's LoadImage refuses.
            try { info = ImageInfo.FromStream(new MemoryStream(data ?? new byte[0])); } catch { }
            width = info?.Width ?? 8;
            height = info?.Height ?? 8;
            return info != null;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new() { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
    }
}
