// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture, Cubemap and Sprite: pixels kept in memory; EncodeToJPG writes a real JPEG (engine not rebuilt; see README "Stand-ins").
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAFloat = 20 }
    public enum CubemapFace { Unknown = -1, PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>Pixels with the origin at the bottom left, as in Unity.</summary>
    public class Texture2D : Texture
    {
        internal Color[] pixels;
        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }
        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.pixels = (Color[])pixels.Clone();
            return t;
        }

        // Coordinates wrap around, as with Unity's default repeat mode.
        int Index(int x, int y) => ((y % height + height) % height) * width + (x % width + width) % width;
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;
        /// <summary>Nothing to upload: the pixels are the texture.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>Copies a rect of RenderTexture.active to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            // With no active render texture Unity reads from the screen; this stub copies nothing.
            if (rt == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    // Pixels outside either texture are skipped without notice here; Unity reports
                    // an error when the read rectangle goes outside the render target.
                    if (sx < 0 || sy < 0 || sx >= rt.width || sy >= rt.height || dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    pixels[dy * width + dx] = rt.pixels[sy * rt.width + sx];
                }
        }

        /// <summary>A JPEG of the pixels (top row first in the file).</summary>
        public byte[] EncodeToJPG(int quality = 75)
        {
            var rgb = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[(height - 1 - y) * width + x];
                    int o = (y * width + x) * 3;
                    rgb[o] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f);
                    rgb[o + 1] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f);
                    rgb[o + 2] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f);
                }
            using var stream = new MemoryStream();
            new ImageWriter().WriteJpg(rgb, width, height, ColorComponents.RedGreenBlue, stream, quality);
            return stream.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        internal Color[] pixels;
        public int depth;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            pixels = new Color[width * height];
        }
        internal void Fill(Color c) { for (int i = 0; i < pixels.Length; i++) pixels[i] = c; }
        public bool Create() => true;
        public void Release() => Fill(new Color(0, 0, 0, 0));
    }

    public class Cubemap : Texture
    {
        readonly Color[][] faces = new Color[6][];
        public Cubemap(int width, TextureFormat format, bool mipChain)
        {
            this.width = height = width;
            for (int i = 0; i < 6; i++) faces[i] = new Color[width * width];
        }
        public Color GetPixel(CubemapFace face, int x, int y) => faces[(int)face][y * width + x];
        public void SetPixel(CubemapFace face, int x, int y, Color color) => faces[(int)face][y * width + x] = color;
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class Sprite : Object
    {
    }
}
