/*
 * Edits and builds Texture2D images. Color changes, mirroring and color replacement run on the
 * GPU: the source is blitted through a named shader into a temporary render texture, read back
 * with ReadPixels and Apply, and the previous active render texture is restored. Cropping, line
 * drawing and blank textures work on the CPU with pixel arrays. Crops clamp the requested
 * rectangle to the source and return the supplied target, possibly null, when nothing is left.
 */
using UnityEngine;

namespace Evritra.XR.Core
{
  public static class TextureExtensions
  {
    public static Texture2D ChangeTextureColor(this Texture2D texture, float deltaHue, float deltaSaturation, float deltaBrightness, bool applyToCurrent = false)
    {
      Texture2D outputTexture;
      if (applyToCurrent)
      {
        // With applyToCurrent the result is written back into the source; otherwise a new texture
        // of the same size and format receives it.
        outputTexture = texture;
      }
      else
      {
        outputTexture = GetEmptyTexture(texture.width, texture.height, texture.format);
      }

      // The active RenderTexture is saved and restored so that callers do not see it change, and
      // the temporary texture and the material are released afterwards.
      var currentActiveRT = RenderTexture.active;

      var outputTemp = RenderTexture.GetTemporary(texture.width, texture.height, 0);
      var mat = new Material(Shader.Find("Evritra/XR/ChangeTextureColor"));
      mat.SetFloat("_DeltaHue", deltaHue);
      mat.SetFloat("_DeltaSaturation", deltaSaturation);
      mat.SetFloat("_DeltaBrightness", deltaBrightness);
      Graphics.Blit(texture, outputTemp, mat);
      RenderTexture.active = outputTemp;
      // ReadPixels copies from the active render texture, which is why outputTemp is made active
      // first; Apply then uploads the read pixels.
      outputTexture.ReadPixels(new Rect(0, 0, outputTemp.width, outputTemp.height), 0, 0);
      outputTexture.Apply();

      RenderTexture.active = currentActiveRT;
      RenderTexture.ReleaseTemporary(outputTemp);
      Object.Destroy(mat);

      return outputTexture;
    }

    private static Texture _CropTexture(this Texture2D texture, int cropWidth, int cropHeight, Texture2D target, Vector2 cropOffset)
    {
      // A source with no pixels returns the target unchanged, which is null when none was given.
      if (texture.width == 0 || texture.height == 0)
      {
        return target;
      }
      // A crop size of zero, or one at least as large as the source on both axes, means no
      // cropping. Without a target the source itself is returned; otherwise all its pixels are
      // copied into the target, which must then match the source size.
      if ((cropWidth == 0 && cropHeight == 0) || (texture.width <= cropWidth && texture.height <= cropHeight))
      {
        if (!target)
        {
          return texture;
        }

        var pixels = texture.GetPixels32();
        target.SetPixels32(pixels);
        target.Apply();
        return target;
      }

      // The crop is centered and then shifted by cropOffset: a 100x80 source cropped to 40x20
      // gives (30, 30, 40, 20). The Rect overload enforces the bounds.
      var cropRect = new Rect((texture.width - cropWidth) * 0.5f + cropOffset.x, (texture.height - cropHeight) * 0.5f + cropOffset.y, cropWidth, cropHeight);

      return CropTexture(texture, cropRect, target);
    }

    public static Texture CropTexture(this Texture2D texture, int cropWidth, int cropHeight, Texture2D target = null, Vector2 cropOffset = default)
    {
      return _CropTexture(texture, cropWidth, cropHeight, target, cropOffset);
    }

    private static Texture2D _CropTexture(this Texture2D texture, Rect cropRect, Texture2D target)
    {
      // x and y are clamped into the texture first, so width and height can then be limited to
      // what remains: x 90 with width 40 on a 100-wide texture keeps a width of 10.
      cropRect.x = Mathf.Clamp(cropRect.x, 0f, texture.width);
      cropRect.y = Mathf.Clamp(cropRect.y, 0f, texture.height);
      cropRect.width = Mathf.Clamp(cropRect.width, 0f, texture.width - cropRect.x);
      cropRect.height = Mathf.Clamp(cropRect.height, 0f, texture.height - cropRect.y);

      // A crop with one zero size, such as width 0 and height 20 from the int overload, ends here.
      if (cropRect.height <= 0 || cropRect.width <= 0)
      {
        return target;
      }

      // Casts truncate fractions, so a centered x of 30.5 reads from column 30. A new output keeps
      // the source format.
      var outputTexture = target != null ? target : GetEmptyTexture((int) cropRect.width, (int) cropRect.height, texture.format);
      // Mip level 0 is read, and a supplied target receives the whole array, so its size must
      // equal the clamped rectangle.
      var pixels = texture.GetPixels((int) cropRect.x, (int) cropRect.y, (int) cropRect.width, (int) cropRect.height, 0);
      outputTexture.SetPixels(pixels);
      outputTexture.Apply();
      return outputTexture;
    }

    public static Texture2D CropTexture(this Texture2D texture, Rect cropRect, Texture2D target = null)
    {
      return _CropTexture(texture, cropRect, target);
    }

    private static Texture _cropWebCamTexture(this WebCamTexture texture, int cropWidth, int cropHeight, Texture2D target = null, Vector2 cropOffset = default)
    {
      // Same flow as the Texture2D overload, reading the camera's current frame. With neither a
      // crop nor a target, the WebCamTexture itself is returned.
      if (texture.width == 0 || texture.height == 0)
      {
        return target;
      }
      if ((cropWidth == 0 && cropHeight == 0) || (texture.width <= cropWidth && texture.height <= cropHeight))
      {
        if (!target)
        {
          return texture;
        }

        var pixels = texture.GetPixels32();
        target.SetPixels32(pixels);
        target.Apply();
        return target;
      }

      // Same centered rectangle, written as half the texture minus half the crop, plus the offset.
      var cropRect = new Rect(texture.width * 0.5f - cropWidth * 0.5f + cropOffset.x, texture.height * 0.5f - cropHeight * 0.5f + cropOffset.y, cropWidth, cropHeight);

      return CropWebCamTexture(texture, cropRect, target);
    }

    public static Texture CropWebCamTexture(this WebCamTexture texture, int cropWidth, int cropHeight, Texture2D target = null, Vector2 cropOffset = default)
    {
      return _cropWebCamTexture(texture, cropWidth, cropHeight, target, cropOffset);
    }

    private static Texture2D _cropWebCamTexture(this WebCamTexture texture, Rect cropRect, Texture2D target)
    {
      cropRect.x = Mathf.Clamp(cropRect.x, 0f, texture.width);
      cropRect.y = Mathf.Clamp(cropRect.y, 0f, texture.height);
      cropRect.width = Mathf.Clamp(cropRect.width, 0f, texture.width - cropRect.x);
      cropRect.height = Mathf.Clamp(cropRect.height, 0f, texture.height - cropRect.y);
      // Clamping leaves no negative sizes, so testing for zero covers every empty crop.
      if (cropRect.height == 0 || cropRect.width == 0)
      {
        return target;
      }

      // A WebCamTexture has no TextureFormat to copy, so new outputs are RGBA32.
      var outputTexture = target != null ? target : GetEmptyTexture((int) cropRect.width, (int) cropRect.height, TextureFormat.RGBA32);
      var pixels = texture.GetPixels((int) cropRect.x, (int) cropRect.y, (int) cropRect.width, (int) cropRect.height);
      outputTexture.SetPixels(pixels);
      outputTexture.Apply();
      return outputTexture;
    }

    public static Texture2D CropWebCamTexture(this WebCamTexture texture, Rect cropRect, Texture2D target = null)
    {
      return _cropWebCamTexture(texture, cropRect, target);
    }

    private static void _drawLine(this Texture2D texture, int x0, int y0, int x1, int y1, Color color)
    {
      var yLonger = 0;
      var yStep = 0;
      var dx = Mathf.Abs(x1 - x0);
      var dy = Mathf.Abs(y1 - y0);

      // A zero-length line draws nothing, not even its start pixel.
      if (dx == 0 && dy == 0) return;

      // Pixels are only set with SetPixel here; the caller must call Apply to upload them.
      texture.SetPixel(x0, y0, color);

      // Steep lines swap x and y so the loop always steps along the longer axis, and yLonger swaps
      // them back when writing.
      if (Mathf.Abs(x1 - x0) < Mathf.Abs(y1 - y0))
      {
        yLonger = 1;
        Swap(ref x0, ref y0);
        Swap(ref x1, ref y1);
        Swap(ref dx, ref dy);
      }

      var xStep = x1 - x0 > 0 ? 1 : -1;

      if (y1 - y0 > 0)
      {
        yStep = 1;
      }
      else
      {
        yStep = -1;
      }

      // Example: (0,0) to (4,2) gives dx 4, dy 2, keep step 4, move step -4 and err 0, and it sets
      // (0,0), (1,1), (2,1), (3,2) and (4,2).
      var j = x0;
      var i = y0;

      // This uses integer error terms: err starts at 2*dy - dx. A negative err keeps the
      // minor axis in place, and otherwise the minor axis steps.
      var errKeepStep = 2 * dy;
      var errMoveStep = 2 * (dy - dx);
      var err = errKeepStep - dx;

      // The loop runs until the major axis reaches its end, so the end pixel is always set.
      while (j != x1)
      {
        if (err < 0)
        {
          err += errKeepStep;
        }
        else
        {
          i += yStep;
          err += errMoveStep;
        }

        j += xStep;


        if (yLonger == 1)
        {
          texture.SetPixel(i, j, color);
        }
        else
        {
          texture.SetPixel(j, i, color);
        }
      }
    }

    public static void DrawLine(this Texture2D texture, int x0, int y0, int x1, int y1, Color color)
    {
      _drawLine(texture, x0, y0, x1, y1, color);
    }

    private static void Swap(ref int a, ref int b)
    {
      var tmp = a;
      a = b;
      b = tmp;
    }

    public static Texture2D GetEmptyTexture(int width, int height, TextureFormat format = TextureFormat.RGBA32)
    {
      // Mipmaps are off, so the texture has only level 0.
      return new Texture2D(width, height, format, false);
    }

    public static Texture2D GetEmptyTexture(int width, int height, Color color, TextureFormat format = TextureFormat.RGBA32)
    {
      Texture2D fillTexture = GetEmptyTexture(width, height, format);
      // Pixels are read only to get an array of the right length, and every entry is then
      // overwritten.
      var sourcePixels = fillTexture.GetPixels(0);
      for (int i = 0; i < sourcePixels.Length; ++i)
      {
        sourcePixels[i] = color;
      }
      fillTexture.SetPixels(sourcePixels, 0);
      fillTexture.Apply();

      return fillTexture;
    }

    public static Texture2D MirrorTexture(this Texture2D texture, bool horizontal, bool vertical)
    {
      // Mirroring always returns a new texture and leaves the source untouched.
      Texture2D outputTexture = GetEmptyTexture(texture.width, texture.height, texture.format);

      var currentActiveRT = RenderTexture.active;

      var outputTemp = RenderTexture.GetTemporary(texture.width, texture.height, 0);
      var mat = new Material(Shader.Find("Evritra/XR/MirrorTexture"));
      // The flags reach the shader as the floats 1 or 0.
      mat.SetFloat("_Horizontal", horizontal ? 1 : 0);
      mat.SetFloat("_Vertical", vertical ? 1 : 0);
      Graphics.Blit(texture, outputTemp, mat);
      RenderTexture.active = outputTemp;
      outputTexture.ReadPixels(new Rect(0, 0, outputTemp.width, outputTemp.height), 0, 0);
      outputTexture.Apply();

      RenderTexture.active = currentActiveRT;
      RenderTexture.ReleaseTemporary(outputTemp);
      Object.Destroy(mat);

      return outputTexture;
    }

    public static Texture2D ReplaceColor(this Texture2D texture, Color32 oldColor, Color32 newColor, bool applyToCurrent = false)
    {
      Texture2D outputTexture;
      if (applyToCurrent)
      {
        // As in ChangeTextureColor, applyToCurrent overwrites the source instead of allocating a
        // new texture.
        outputTexture = texture;
      }
      else
      {
        outputTexture = GetEmptyTexture(texture.width, texture.height, texture.format);
      }

      var currentActiveRT = RenderTexture.active;

      var outputTemp = RenderTexture.GetTemporary(texture.width, texture.height, 0);
      var mat = new Material(Shader.Find("Evritra/XR/ReplaceColor"));
      // The Color32 values convert implicitly to Color for the shader properties; the shader
      // decides which pixels count as matching oldColor.
      mat.SetColor("_OldColor", oldColor);
      mat.SetColor("_NewColor", newColor);
      Graphics.Blit(texture, outputTemp, mat);
      RenderTexture.active = outputTemp;
      outputTexture.ReadPixels(new Rect(0, 0, outputTemp.width, outputTemp.height), 0, 0);
      outputTexture.Apply();

      RenderTexture.active = currentActiveRT;
      RenderTexture.ReleaseTemporary(outputTemp);
      Object.Destroy(mat);

      return outputTexture;
    }
  }
}
