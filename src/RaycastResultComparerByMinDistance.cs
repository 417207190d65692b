/*
 * Supplies the five criteria: layer, order and index sort ascending, depth decides only within a
 * shared hierarchy, and distance is reversed.
 */
namespace Evritra.XR.Core
{
    using UnityEngine.EventSystems;

    public class RaycastResultComparerByMinDistance : RaycastResultComparerBase
    {
        protected override int CompareRaycastsByCanvasDepth(RaycastResult left, RaycastResult right)
        {
            // Depth is compared only when one module sits in the other's hierarchy. Otherwise the
            // tie falls through to distance.
            if(ToolForUnity.IsParentOrChildOf(left.module.transform, right.module.transform))
                return left.depth.CompareTo(right.depth);
            else
                return 0;
        }

        protected override int CompareRaycastsByDistance(RaycastResult left, RaycastResult right)
        {
            // The operands are reversed: with left at 5 and right at 3, 3.CompareTo(5) gives -1,
            // so the farther hit sorts first.
            return right.distance.CompareTo(left.distance);
        }

        protected override int CompareRaycastsByIndex(RaycastResult left, RaycastResult right)
        {
            return left.index.CompareTo(right.index);
        }

        protected override int CompareRaycastsBySortingLayer(RaycastResult left, RaycastResult right)
        {
            return left.sortingLayer.CompareTo(right.sortingLayer);
        }

        protected override int CompareRaycastsBySortingOrder(RaycastResult left, RaycastResult right)
        {
            return left.sortingOrder.CompareTo(right.sortingOrder);
        }
    }
}
