/*
 * Reduces an array of audio samples to one level: either the mean of the sample magnitudes, or the
 * smallest raw sample held at or above a floor. Both return -1 for a null or empty array, and
 * return the lone sample untouched for an array of one.
 */
using UnityEngine;

namespace Evritra.XR.Core
{
  public static class AudioExtensions
  {
    public static float AverageVolume(float[] param)
    {
      if (param == null || param.Length < 1)
      {
        return -1;
      }
      if (param.Length == 1)
      {
        return param[0];
      }
      var val = 0f;
      for (var i = 0; i < param.Length; i++)
      {
        val += Mathf.Abs(param[i]);
      }
      // Magnitudes are averaged, so {0.5, -0.5} yields 0.5 rather than 0.
      return val / param.Length;
    }
    /// <summary>
    /// Finds the smallest sample and returns at least threshold. NaN also yields threshold.
    /// </summary>
    public static float MinimumVolume(float[] param, float threshold)
    {
      if (param == null || param.Length < 1)
      {
        return -1;
      }
      if (param.Length == 1)
      {
        return param[0];
      }

      var quietest = param[0];
      foreach (float val in param)
      {
        if (val < quietest)
        {
          quietest = val;
        }
      }

      // Example: {0.2, -0.1} with threshold 0 finds -0.1, which is not above 0, so 0 is returned.
      if (!(quietest > threshold))
      {
        return threshold;
      }

      return quietest;
    }
  }

}
