/*
 * Tests for the texture extension helpers: cropping by size, offset or rectangle, the pass-through
 * cases, webcam cropping, line drawing and the shader-based colour passes. Grid stores each
 * pixel's coordinates in its colour, so Origin can tell which source pixel ended up at a crop's
 * bottom-left corner. Marked lists the red pixels so a drawn line can be compared with exact
 * coordinates.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Evritra.XR.Core.Tests
{
    public class TextureTests : EngineTest
    {
        /// <summary>A 4x4 texture whose pixel (x, y) has red x / 10 and green y / 10.</summary>
        private static Texture2D Grid(TextureFormat format = TextureFormat.RGB24)
        {
            var texture = new Texture2D(4, 4, format, false);
            for (var y = 0; y < 4; y++)
            {
                for (var x = 0; x < 4; x++)
                {
                    texture.SetPixel(x, y, new Color(x / 10f, y / 10f, 0));
                }
            }
            return texture;
        }

        /// <summary>
        /// Multiplying by 10 and adding 0.5 before the int cast rounds the 8-bit channel back to a
        /// whole coordinate, so a stored red of about 0.1 becomes 1. Anything that is not a
        /// Texture2D gives (-1, -1).
        /// </summary>
        private static (int, int) Origin(Texture texture) => texture is Texture2D t ? ((int)(t.GetPixel(0, 0).r * 10 + 0.5f), (int)(t.GetPixel(0, 0).g * 10 + 0.5f)) : (-1, -1);

        [Fact]
        public void CropIsCentredAndMovedByTheOffset()
        {
            // A 2x2 crop centred in a 4x4 grid starts at (4 - 2) / 2 = 1 on both axes, so its
            // origin is (1, 1).
            var centred = (Texture2D)Grid().CropTexture(2, 2);
            Assert.Equal((2, 2, TextureFormat.RGB24), (centred.width, centred.height, centred.format));
            Assert.Equal((1, 1), Origin(centred));
            // An offset of (1, 0) moves the centred start from x 1 to x 2.
            Assert.Equal((2, 1), Origin(Grid().CropTexture(2, 2, null, new Vector2(1, 0))));

            // An offset of (2, 0) starts the crop at x 3, so only one column is left and the width
            // shrinks to 1.
            var shrunk = (Texture2D)Grid().CropTexture(2, 2, null, new Vector2(2, 0));
            Assert.Equal((1, 2), (shrunk.width, shrunk.height));
            // The Rect overload takes its origin as given, here (1, 3).
            Assert.Equal((1, 3), Origin(Grid().CropTexture(new Rect(1, 3, 2, 2))));
        }

        [Fact]
        public void CropThatAlreadyFitsCopiesOrReturnsTheSource()
        {
            var source = Grid();
            // A request equal to the source size, or 0 by 0, gives back the source instance
            // itself.
            Assert.Same(source, source.CropTexture(4, 4));
            Assert.Same(source, source.CropTexture(0, 0));
            var target = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            // A request larger than the source with a target supplied copies the source into the
            // target pixel for pixel, even across the RGB24 and RGBA32 formats.
            Assert.Same(target, source.CropTexture(5, 5, target));
            Assert.Equal(source.GetPixels32(), target.GetPixels32());

            var empty = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            Assert.Same(target, empty.CropTexture(2, 2, target));
        }

        [Fact]
        public void WebCamCropGivesRgba32()
        {
            var camera = new WebCamTexture();
            // Feeds the harness webcam a 4x4 frame copied from the grid.
            camera.SetFrame(4, 4, Grid().GetPixels32());

            var cropped = (Texture2D)camera.CropWebCamTexture(2, 2);
            // The output is RGBA32 and is cropped around the same centre as a Texture2D crop.
            Assert.Equal((2, 2, TextureFormat.RGBA32), (cropped.width, cropped.height, cropped.format));
            Assert.Equal((1, 1), Origin(cropped));
            Assert.Same(camera, camera.CropWebCamTexture(0, 0));
        }

        [Fact]
        public void DrawLinePlotsShallowSteepAndEmptyLines()
        {
            var texture = TextureExtensions.GetEmptyTexture(12, 12, Color.black);
            Assert.All(texture.GetPixels(), p => Assert.Equal(Color.black, p));

            // Shallow line from (0, 0) to (4, 2): one pixel for each x, with y stepping up at x 1
            // and x 3.
            texture.DrawLine(0, 0, 4, 2, Color.red);
            Assert.Equal(new[] { (0, 0), (1, 1), (2, 1), (3, 2), (4, 2) }, Marked(texture));

            texture = TextureExtensions.GetEmptyTexture(12, 12, Color.black);
            texture.DrawLine(2, 0, 3, 10, Color.red);
            var steep = Marked(texture);
            // Steep line: 11 pixels, one for each y from 0 to 10, so the plot runs along the y
            // axis.
            Assert.Equal(11, steep.Length);
            Assert.Contains((2, 0), steep);
            Assert.Contains((3, 10), steep);
            // (0, 2) would appear only if the x and y coordinates had been swapped.
            Assert.DoesNotContain((0, 2), steep);

            texture = TextureExtensions.GetEmptyTexture(12, 12, Color.black);
            texture.DrawLine(5, 5, 5, 5, Color.red);
            // A zero-length line marks no pixel.
            Assert.Empty(Marked(texture));
        }

        /// <summary>
        /// Scans row by row with y outermost, so results come out ordered by y and then x, as the
        /// expected array is.
        /// </summary>
        private static (int, int)[] Marked(Texture2D texture) =>
            Enumerable.Range(0, texture.height).SelectMany(y => Enumerable.Range(0, texture.width).Select(x => (x, y)))
                .Where(p => texture.GetPixel(p.x, p.y).r > 0).ToArray();

        [Fact]
        public void ShaderPassesKeepTheSizeAndTheActiveRenderTexture()
        {
            // A non-null active render texture lets the test check that the passes put it back
            // afterwards.
            var active = RenderTexture.GetTemporary(1, 1, 0);
            RenderTexture.active = active;
            var source = Grid(TextureFormat.RGBA32);

            var changed = source.ChangeTextureColor(0.5f, 0, 0);
            var mirrored = source.MirrorTexture(true, false);
            var replaced = source.ReplaceColor(new Color32(0, 0, 0, 255), new Color32(255, 255, 255, 255), true);

            Assert.NotSame(source, changed);
            Assert.Equal((4, 4), (changed.width, mirrored.height));
            // ReplaceColor with its last argument true returns the source instance, not a new
            // texture.
            Assert.Same(source, replaced);
            Assert.Equal(source.GetPixel(3, 1), mirrored.GetPixel(3, 1));
            Assert.Same(active, RenderTexture.active);
            Engine.Frame();
            // After a frame, no Material remains from any of the three passes.
            Assert.Empty(Resources.FindObjectsOfTypeAll<Material>());
        }
    }
}
