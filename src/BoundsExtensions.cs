/*
 * Builds the eight corners of a Bounds box by offsetting half its size in every sign combination,
 * either around the world-space center or around the origin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evritra.XR.Core
{
  public static class BoundsExtensions
  {
    public static List<Vector3> GetCorners(this Bounds obj, bool includePosition = true)
    {
      var corners = new List<Vector3>();
      // Loop order makes z vary fastest, so the list starts at the (-x,-y,-z) corner and ends at
      // (+x,+y,+z).
      for (int x = -1; x <= 1; x += 2)
      {
        for (int y = -1; y <= 1; y += 2)
        {
          for (int z = -1; z <= 1; z += 2)
          {
            Vector3 size = obj.size / 2;
            size.Scale(new Vector3(x, y, z));
            // With includePosition false, a box of size (2,2,2) yields corners of ±1 on each axis
            // wherever it is centered.
            corners.Add((includePosition ? obj.center : Vector3.zero) + size);
          }
        }
      }

      return corners;
    }
  }

}
