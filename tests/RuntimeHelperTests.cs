/*
 * Unit tests for the transform helpers, the singleton base class and the raycast result comparer,
 * run inside the engine test harness. Each test builds its own fresh GameObjects and checks only
 * results it can observe: layers, child counts, the singleton's Instance and the signs returned by
 * the comparer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Evritra.XR.Core.Tests
{
    public class RuntimeHelperTests : EngineTest
    {
        /// <summary>
        /// Empty subclass that gives the generic singleton base a concrete type the tests can add
        /// as a component.
        /// </summary>
        public class Manager : Singleton<Manager> { }

        [Fact]
        public void ChildrenAreDestroyedAndLayersReachEveryDescendant()
        {
            var root = new GameObject("Root");
            var child = new GameObject("Child");
            child.transform.SetParent(root.transform);
            new GameObject("Grandchild").transform.SetParent(child.transform);

            // The layer has to reach the grandchild, read through child.GetChild(0), as well as
            // the root itself.
            root.transform.SetLayer(5);
            Assert.Equal(5, child.transform.GetChild(0).gameObject.layer);
            Assert.Equal(5, root.layer);

            root.transform.DestroyChildrenImmediate();
            Assert.Equal(0, root.transform.childCount);
            // Unity's bool conversion on a destroyed object is false, so this shows the child is
            // gone at once, without a frame passing.
            Assert.False(child);
        }

        [Fact]
        public void FirstSingletonWinsAndDestroyingItClearsInstance()
        {
            var first = new GameObject("A").AddComponent<Manager>();
            var second = new GameObject("B").AddComponent<Manager>();
            // The second component does not replace the first one as Instance.
            Assert.Same(first, Manager.Instance);

            Object.DestroyImmediate(second.gameObject);
            Assert.Same(first, Manager.Instance);
            // Object.Destroy is deferred, so Instance can only read null after Engine.Frame has
            // run.
            Object.Destroy(first.gameObject);
            Engine.Frame();
            Assert.Null(Manager.Instance);
        }

        [Fact]
        public void ParentOrChildBothWays()
        {
            var parent = new GameObject("Parent").transform;
            var child = new GameObject("Child").transform;
            child.SetParent(parent);
            var other = new GameObject("Other").transform;

            Assert.True(parent.IsParentOrChildOf(child));
            Assert.True(child.IsParentOrChildOf(parent));
            Assert.False(child.IsParentOrChildOf(other));
        }

        [Fact]
        public void ComparerAppliesEachCriterionInItsOrder()
        {
            var outer = new GameObject("Outer").AddComponent<GraphicRaycaster>();
            var inner = new GameObject("Inner").AddComponent<GraphicRaycaster>();
            inner.transform.SetParent(outer.transform);
            var apart = new GameObject("Apart").AddComponent<GraphicRaycaster>();
            var comparer = new RaycastResultComparerByMinDistance();
            // Local factory with defaults, so that each assertion sets only the fields it is
            // testing.
            RaycastResult Result(BaseRaycaster module, int layer = 0, int order = 0, int depth = 0, float distance = 1, int index = 0) =>
                new RaycastResult { module = module, sortingLayer = layer, sortingOrder = order, depth = depth, distance = distance, index = index };

            // Sorting layer decides first: layer 1 compares greater even though the other result
            // has a higher order and depth and a lower distance.
            Assert.True(comparer.Compare(Result(outer, layer: 1), Result(outer, order: 9, depth: 9, distance: 0)) > 0);
            Assert.True(comparer.Compare(Result(outer, order: 1), Result(outer, depth: 9, distance: 0)) > 0);
            // Outer and inner are parent and child, so depth 1 against depth 0 compares greater.
            Assert.True(comparer.Compare(Result(outer, depth: 1), Result(inner, distance: 0)) > 0);
            // Against the unrelated raycaster, the same depth gap gives the opposite sign.
            Assert.True(comparer.Compare(Result(outer, depth: 1), Result(apart, distance: 0)) < 0);
            // With all other fields equal, distance decides before index: index 9 on the second
            // result has no effect.
            Assert.True(comparer.Compare(Result(outer, distance: 1), Result(outer, distance: 2, index: 9)) > 0);
            // Index is the last tiebreak, and the higher index compares greater.
            Assert.True(comparer.Compare(Result(outer, index: 1), Result(outer)) > 0);
            Assert.Equal(0, comparer.Compare(Result(outer), Result(outer)));
        }
    }
}
