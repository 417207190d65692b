// Stand-in for the Unity engine: textures with pixels kept on the CPU; the renderer is not rebuilt, so Blit runs no shader.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32,
        RGB24
    }

    public class Texture : Object
    {
        internal Color[] _pixels = new Color[0];

        public int width { get; private set; }
        public int height { get; private set; }

        internal void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>A block of pixels, row by row from the bottom-left corner.</summary>
        internal Color[] Block(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (var row = 0; row < blockHeight; row++)
            {
                Array.Copy(_pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            }
            return block;
        }

        public Color32[] GetPixels32() => Array.ConvertAll(_pixels, c => (Color32)c);

        internal void Fill<T>(T[] colors, Converter<T, Color> convert)
        {
            if (colors.Length != _pixels.Length)
            {
                throw new ArgumentException("Array size must be the texture's width * height.");
            }
            _pixels = Array.ConvertAll(colors, convert);
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; }

        /// <summary>
        /// mipChain is ignored and format is only stored: pixels are always kept as Color with no
        /// mip levels, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
            format = textureFormat;
        }

        /// <summary>
        /// Unity clamps or repeats out-of-range coordinates by wrap mode; here they index the array
        /// directly.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels[y * width + x];

        /// <summary>A pixel outside the texture is ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                _pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels(int miplevel = 0) => (Color[])_pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0) => Block(x, y, blockWidth, blockHeight);

        public void SetPixels(Color[] colors, int miplevel = 0) => Fill(colors, c => c);

        public void SetPixels32(Color32[] colors) => Fill(colors, c => c);

        /// <summary>
        /// Unity uploads the pixels to the GPU here; this stub's empty body uploads nothing.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies the source rectangle of RenderTexture.active to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var active = RenderTexture.active;
            int w = (int)source.width, h = (int)source.height;
            var block = active.Block((int)source.x, (int)source.y, w, h);
            for (var row = 0; row < h; row++)
            {
                Array.Copy(block, row * w, _pixels, (destY + row) * width + destX, w);
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            var texture = new RenderTexture();
            texture.Resize(width, height);
            return texture;
        }

        public static void ReleaseTemporary(RenderTexture temp) => temp._destroyed = true;
    }

    /// <summary>A camera device: its frame is what the host sets.</summary>
    public class WebCamTexture : Texture
    {
        public void SetFrame(int width, int height, Color32[] pixels)
        {
            Resize(width, height);
            Fill(pixels, c => c);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => Block(x, y, blockWidth, blockHeight);
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a shader; Unity returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        internal static readonly List<Material> s_all = new List<Material>();
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException(nameof(shader));
            s_all.Add(this);
        }

        public void SetFloat(string name, float value) => _properties[name] = value;

        public void SetColor(string name, Color value) => _properties[name] = value;
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into dest; the material's shader is not run.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) =>
            Array.Copy(source._pixels, dest._pixels, Math.Min(source._pixels.Length, dest._pixels.Length));
    }
}
