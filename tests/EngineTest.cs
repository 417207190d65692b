/*
 * Gives every engine test the same starting point. The constructor resets the fake engine, then
 * writes each settable static field of the toolkit's core namespace back to the value in a
 * snapshot. Derived tests build their scene through StartContext, which registers the example
 * prefabs, builds and activates a context for the given platforms (Desktop when none are given)
 * and runs one frame. Recorder collects the pointer and cursor events that tests assert on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evritra.XR.Core.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evritra.XR.Core.Tests
{
    /// <summary>
    /// Each test starts on a fresh engine, with the toolkit's static state as a new play session
    /// (a domain reload) leaves it.
    /// </summary>
    public abstract class EngineTest
    {
        /// <summary>
        /// Base types are added so closed generic bases, whose statics are per closed type, get
        /// captured; open generic definitions are dropped because their statics can't be read.
        /// Consts can't be set and readonly fields are left alone. The snapshot is taken before any
        /// test body runs, since its first read is in a test constructor.
        /// </summary>
        private static readonly (FieldInfo Field, object Value)[] InitialStatics = typeof(PlatformSettings).Assembly.GetTypes()
            .SelectMany(type => new[] { type, type.BaseType })
            .Where(type => type != null && !type.ContainsGenericParameters && type.Namespace == "Evritra.XR.Core")
            .Distinct()
            .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(field => !field.IsLiteral && !field.IsInitOnly)
            .Select(field => (field, field.GetValue(null)))
            .ToArray();

        /// <summary>
        /// Every test mutates this shared static state, which is why the assembly turns off
        /// parallel test runs.
        /// </summary>
        protected EngineTest()
        {
            Engine.Reset();
            foreach (var (field, value) in InitialStatics)
            {
                field.SetValue(null, value);
            }
        }

        protected static PlatformSettings.PlatformConfig Desktop => ExampleScene.Platform(TargetPlatform.Desktop, InteractionType.Gaze);

        /// <summary>Registers the example's prefabs, activates its Context and runs the first frame.</summary>
        protected static GameObject StartContext(params PlatformSettings.PlatformConfig[] platforms)
        {
            ExampleScene.RegisterPrefabs();
            var context = ExampleScene.BuildContext(platforms.Length > 0 ? platforms : new[] { Desktop });
            context.SetActive(true);
            Engine.Frame();
            return context;
        }

        protected static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // The tolerance is a straight-line distance of 1e-3, not a per-component check.
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"Expected {expected}, got {actual}");
        }

        /// <summary>The example's button with a Recorder beside it.</summary>
        protected static Recorder BuildButton()
        {
            return ExampleScene.BuildCanvas().gameObject.AddComponent<Recorder>();
        }
    }

    /// <summary>Records the pointer events that reach its object, and the gaze cursor's state.</summary>
    public class Recorder : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerMoveHandler, ICursorStateChanged
    {
        /// <summary>
        /// Names are appended in arrival order, and tests compare whole sequences, so the order
        /// matters.
        /// </summary>
        public readonly List<string> Events = new List<string>();

        public int Count(string name) => Events.Count(e => e == name);

        public void OnPointerEnter(PointerEventData eventData) => Events.Add("enter");
        public void OnPointerExit(PointerEventData eventData) => Events.Add("exit");
        public void OnPointerClick(PointerEventData eventData) => Events.Add("click");
        public void OnPointerMove(PointerEventData eventData) => Events.Add("move");
        public void OnCursorEnabled() => Events.Add("cursor enabled");
        public void OnCursorDisabled() => Events.Add("cursor disabled");
        public void OnCursorEnter(GameObject enterObj, Vector3 position, bool reactable, bool clickable) => Events.Add($"cursor enter {enterObj.name} {reactable} {clickable}");
        public void OnCursorHover(GameObject enterObj, Vector3 position, bool reactable) => Events.Add("cursor hover");
        public void OnCursorExit(GameObject leftObj, Vector3 position, bool reactable) => Events.Add($"cursor exit {leftObj.name}");
        public void OnCursorDwell(float percent) => Events.Add($"dwell {percent:F2}");
        public void OnCursorIdle() => Events.Add("cursor idle");
    }
}
