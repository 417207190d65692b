/*
 * Converts Unity colors to and from hex strings, and to and from hue-saturation-brightness vectors
 * whose components lie in 0..1. It also reduces 32-bit colors to gray or to pure black and white.
 */
using UnityEngine;

namespace Evritra.XR.Core
{
  public static class ColorExtensions
  {
    public static string ToHex(this Color color, bool includeAlpha = false)
    {
      // ColorUtility returns the hex digits without a '#', so one is prefixed here: opaque red
      // gives "#FF0000", or "#FF0000FF" with alpha.
      return includeAlpha ? "#" + ColorUtility.ToHtmlStringRGBA(color) : "#" + ColorUtility.ToHtmlStringRGB(color);
    }

    public static Color ToColor(this string value, Color defaultValue = new Color())
    {
      var color = defaultValue;
      // The out value is not used when parsing fails; defaultValue is returned explicitly instead.
      return ColorUtility.TryParseHtmlString(value, out color) ? color : defaultValue;
    }

    public static Color ToColor(this Vector4 hsba)
    {
      // Without saturation every channel equals brightness, which gives a gray.
      var r = hsba.z;
      var g = hsba.z;
      var b = hsba.z;
      if (hsba.y != 0)
      {
        var tempMaxValue = hsba.z;
        // Each channel lies between brightness times (1 - saturation) and brightness. Within each
        // 60-degree sector one channel sits at the maximum, one at the minimum, and one moves
        // linearly between them.
        var tempDelta = hsba.z * hsba.y;
        var tempMinValue = hsba.z - tempDelta;
        var currentHue = hsba.x * 360f;
        if (currentHue < 60)
        {
          r = tempMaxValue;
          // Example: hue 0.1 (36 degrees) with saturation 1 and brightness 1 gives min 0 and delta
          // 1, so g = 36/60 = 0.6 and the color is (1, 0.6, 0).
          g = currentHue * tempDelta / 60f + tempMinValue;
          b = tempMinValue;
        }
        else if (currentHue < 120)
        {
          r = -(currentHue - 120) * tempDelta / 60f + tempMinValue;
          g = tempMaxValue;
          b = tempMinValue;
        }
        else if (currentHue < 180)
        {
          r = tempMinValue;
          g = tempMaxValue;
          b = (currentHue - 120) * tempDelta / 60f + tempMinValue;
        }
        else if (currentHue < 240)
        {
          r = tempMinValue;
          g = -(currentHue - 240) * tempDelta / 60f + tempMinValue;
          b = tempMaxValue;
        }
        else if (currentHue < 300)
        {
          r = (currentHue - 240) * tempDelta / 60f + tempMinValue;
          g = tempMinValue;
          b = tempMaxValue;
        }
        else if (currentHue <= 360)
        {
          r = tempMaxValue;
          g = tempMinValue;
          b = -(currentHue - 360) * tempDelta / 60f + tempMinValue;
        }
        else
        {
          // Hues past 360 degrees, that is above 1, give black.
          r = 0;
          g = 0;
          b = 0;
        }
      }
      // Clamping keeps channels in 0..1 when hue, saturation or brightness fall outside that
      // range.
      return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), hsba.w);
    }

    public static Vector3 ToHsb(this Color color)
    {
      var hsb = new Vector3(0, 0, 0);
      var max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
      // Black returns all zeros, which also avoids dividing by a zero maximum below.
      if (max <= 0)
      {
        return hsb;
      }

      var min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
      var dif = max - min;
      if (max > min)
      {
        // Green is tested before blue and red, so ties go to it: yellow (1,1,0) takes this branch
        // and gets (0-1)/1*60+120 = 60 degrees, stored as 1/6.
        if (color.g == max)
        {
          hsb.x = (color.b - color.r) / dif * 60f + 120f;
        }
        else if (color.b == max)
        {
          hsb.x = (color.r - color.g) / dif * 60f + 240f;
        }
        else if (color.b > color.g)
        {
          // Red is the maximum here, and adding 360 keeps hues between magenta and red positive:
          // (1,0,0.5) gives -30+360 = 330 degrees.
          hsb.x = (color.g - color.b) / dif * 60f + 360f;
        }
        else
        {
          hsb.x = (color.g - color.b) / dif * 60f;
        }
        if (hsb.x < 0)
        {
          hsb.x = hsb.x + 360f;
        }
      }
      else
      {
        hsb.x = 0;
      }
      // Hue is scaled from degrees to 0..1. Saturation is the channel range over the maximum, and
      // brightness is the maximum itself.
      hsb.x *= 1.0f / 360f;
      hsb.y = dif / max;
      hsb.z = max;
      return hsb;
    }

    public static Vector4 ToHsba(this Color color)
    {
      var hsb = ToHsb(color);
      return new Vector4(hsb.x, hsb.y, hsb.z, color.a);
    }

    public static Color32 ToGrayscale(this Color32 color)
    {
      // These are the ITU-R BT.601 luma weights, which sum to 1. The result is truncated to a byte
      // and alpha is kept.
      color.g = color.b = color.r = (byte)(color.g * 0.587 + color.b * 0.114 + color.r * 0.299);
      return color;
    }

    public static Color32 ToMonochrome(this Color32 color, byte threshold = 128)
    {
      color = ToGrayscale(color);
      var val = color.g;
      // Only gray values strictly above threshold turn white, so with the default of 128 a gray of
      // exactly 128 becomes black.
      color.g = color.b = color.r = (byte)(val > threshold ? 255 : 0);
      return color;
    }
  }

}
