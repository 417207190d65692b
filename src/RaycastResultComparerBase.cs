/*
 * Orders raycast hits by a chain of tie-breakers. The constructor fills the list in priority
 * order, and Compare returns the first nonzero verdict. Subclasses define each criterion, and the
 * protected list lets them add to or reorder the chain.
 */
namespace Evritra.XR.Core
{
    using System;
    using System.Collections.Generic;
    using UnityEngine.EventSystems;

    public abstract class RaycastResultComparerBase : IComparer<RaycastResult>
    {
        protected readonly List<Func<RaycastResult, RaycastResult, int>> comparers = new List<Func<RaycastResult, RaycastResult, int>>();

        public RaycastResultComparerBase()
        {
            comparers.Add(CompareRaycastsBySortingLayer);
            comparers.Add(CompareRaycastsBySortingOrder);
            comparers.Add(CompareRaycastsByCanvasDepth);
            comparers.Add(CompareRaycastsByDistance);
            comparers.Add(CompareRaycastsByIndex);
        }

        public int Compare(RaycastResult left, RaycastResult right)
        {
            // For example, if layer and order tie but distances differ, the distance verdict
            // decides and index is never consulted.
            for (var i = 0; i < comparers.Count; i++)
            {
                var result = comparers[i](left, right);
                if (result != 0)
                {
                    return result;
                }
            }

            // Zero is returned only when all five criteria tie.
            return 0;
        }

        protected abstract int CompareRaycastsBySortingLayer(RaycastResult left, RaycastResult right);

        protected abstract int CompareRaycastsBySortingOrder(RaycastResult left, RaycastResult right);

        protected abstract int CompareRaycastsByCanvasDepth(RaycastResult left, RaycastResult right);

        protected abstract int CompareRaycastsByDistance(RaycastResult left, RaycastResult right);

        protected abstract int CompareRaycastsByIndex(RaycastResult left, RaycastResult right);
    }
}
