// Stand-in for the Unity engine's textures: Texture, Texture2D (sizes and bytes kept), Sprite, RenderTexture, Graphics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20, ETC2_RGBA8 = 47 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        byte[] data;
        public TextureFormat format { get; private set; }
        public bool isReadable { get; private set; } = true;
        public int mipmapCount { get; private set; } = 1;

        static Texture2D white;
        /// <summary>The shared blank texture (4x4 white) that also stands for missing art.</summary>
        public static Texture2D whiteTexture => white ??= new Texture2D(4, 4) { name = "UnityWhite" };

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width; this.height = height; format = textureFormat; mipmapCount = mipChain ? 1 + (int)Math.Log2(Math.Max(1, Math.Max(width, height))) : 1;
        }

        static int BytesPerPixel(TextureFormat f) => f switch { TextureFormat.Alpha8 => 1, TextureFormat.RGB24 => 3, TextureFormat.RGB565 => 2, TextureFormat.RGBAHalf => 8, TextureFormat.RGBAFloat => 16, TextureFormat.DXT1 => 1, TextureFormat.DXT5 => 1, _ => 4 };

        void CheckReadable() { if (!isReadable) throw new UnityException($"Texture '{name}' is not readable, the texture memory can not be accessed from scripts."); }

        /// <summary>Reads a PNG or JPEG's width and height; the encoded bytes are kept as the texture's data.</summary>
        public bool LoadImage(byte[] bytes, bool markNonReadable = false)
        {
            if (!ImageSize(bytes, out var w, out var h)) return false;
            width = w; height = h; data = (byte[])bytes.Clone(); format = TextureFormat.RGBA32; isReadable = !markNonReadable;
            return true;
        }

        internal static bool ImageSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b == null || b.Length < 24) return false;
            if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return w > 0 && h > 0;
            }
            if (b[0] != 0xFF || b[1] != 0xD8) return false;
            for (var i = 2; i + 9 < b.Length;)
            {
                if (b[i] != 0xFF) { i++; continue; }
                var marker = b[i + 1];
                if (marker == 0xFF) { i++; continue; }
                var len = b[i + 2] << 8 | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = b[i + 5] << 8 | b[i + 6];
                    w = b[i + 7] << 8 | b[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }

        /// <summary>
        /// After LoadImage this hands back the encoded file bytes; otherwise it hands back a
        /// zero-filled buffer sized from the format. Unity gives the decoded pixel data in the
        /// texture's format.
        /// </summary>
        public byte[] GetRawTextureData() { CheckReadable(); return data ??= new byte[width * height * BytesPerPixel(format)]; }
        public void LoadRawTextureData(byte[] bytes) { CheckReadable(); data = (byte[])bytes.Clone(); }
        /// <summary>
        /// Only the no-longer-readable flag has an effect here: nothing is uploaded and no mipmaps
        /// are built, unlike Unity, which copies the pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { if (makeNoLongerReadable) { isReadable = false; data = null; } }
        public bool Reinitialize(int w, int h) { CheckReadable(); width = w; height = h; data = null; return true; }
        public bool Resize(int w, int h) => Reinitialize(w, h);
        /// <summary>
        /// Copies no pixels from the active render target, unlike Unity. It only discards the
        /// stored data, so the next GetRawTextureData gives a zero-filled buffer.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { CheckReadable(); data = null; }
        internal override void OnDestroyAsset() => data = null;
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        /// <summary>
        /// IsCreated is true even before Create is called, and Release frees nothing, whereas Unity
        /// reports false until the GPU texture exists.
        /// </summary>
        public bool IsCreated() => true;
        public bool Create() => true;
        public void Release() { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            var rt = pool.Find(r => r.width == width && r.height == height && r.depth == depthBuffer && r.format == format);
            if (rt != null) { pool.Remove(rt); return rt; }
            return new RenderTexture(width, height, depthBuffer, format);
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) pool.Add(temp); }
    }

    public static class Graphics
    {
        /// <summary>Drawing is not rebuilt: a blit only makes sure the target exists.</summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture ? texture.name : "" };
    }
}
