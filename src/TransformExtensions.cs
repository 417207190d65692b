/*
 * Recursive hierarchy helpers: one destroys every direct child object at once, the other sets a
 * layer on an object and all its descendants.
 */
using UnityEngine;

namespace Evritra.XR.Core
{
  public static class TransformExtensions
  {
    public static void DestroyChildrenImmediate(this Transform transform)
    {
      var childCount = transform.childCount;
      if (childCount == 0)
      {
        return;
      }

      // Children are destroyed from the last index down, because DestroyImmediate removes each one
      // at once and would shift the indices that follow.
      for (var i = childCount - 1; i >= 0; i--)
      {
        Object.DestroyImmediate(transform.GetChild(i).gameObject);
      }
      transform.DetachChildren();
    }

    public static void SetLayer(this Transform transform, int layer)
    {
      // Unity's overloaded null check also treats destroyed objects as missing, so they are
      // skipped.
      if (!transform || !transform.gameObject)
      {
        return;
      }

      transform.gameObject.layer = layer;

      var childCount = transform.childCount;

      if (childCount == 0)
      {
        return;
      }

      for (var i = childCount - 1; i >= 0; i--)
      {
        // Each child recurses, so the whole subtree takes the layer.
        transform.GetChild(i).SetLayer(layer);
      }
    }
  }

}
