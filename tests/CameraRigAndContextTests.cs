/*
 * Tests the camera-rig placeholder and the interaction context on the stub engine. The placeholder
 * tests check three things: starting a context replaces the placeholder with the default rig;
 * Initialize spawns the rig prefab named by the platform settings at the placeholder's place,
 * clones the listed camera children, keeps the rig children, raises its event once and destroys
 * itself; and with no prefab the placeholder stays. The context tests cover camera and canvas
 * setup, which input modules exist and are enabled per platform and mode, the raycasters each mode
 * switches, and the fill-duration guard. Each test registers its prefabs through Resources before
 * starting the context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evritra.XR.Core.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using DeviceManager = com.evritra.xrtoolkit.plugin.DeviceManager;

namespace Evritra.XR.Core.Tests
{
    public class CameraRigPlaceholderTests : EngineTest
    {
        [Fact]
        public void StartSwapsThePlaceholderForTheDefaultRig()
        {
            var context = StartContext();

            Assert.Null(context.transform.Find("CameraRigPlaceholder"));
            var rig = context.transform.Find("LarCameraDefault");
            Assert.NotNull(rig);
            // Find looks only at direct children, so the camera must sit right under the rig; Same
            // compares references.
            Assert.Same(rig.Find("Main Camera"), InteractionContext.MainCameraTransform);
        }

        [Fact]
        public void InitializeSpawnsThePlatformsRigAndClonesTheListedChildren()
        {
            // The platform settings name the rig, and 631 registers a prefab under that same
            // Resources path.
            var custom = Desktop;
            custom.CameraRigName = "CustomRig";
            var holder = new GameObject("Assets");
            // An inactive holder keeps the prefab's tagged camera out of GameObject.Find and tag
            // lookups, which require activeInHierarchy, so only the spawned copy can match.
            holder.SetActive(false);
            var prefab = new GameObject("CustomRig");
            prefab.transform.SetParent(holder.transform);
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(prefab.transform);
            Resources.Register("CustomRig", prefab);
            var context = StartContext(custom);

            var parent = new GameObject("Stage");
            var placeholder = new GameObject("CameraRigPlaceholder").AddComponent<CameraRigPlaceholder>();
            placeholder.transform.SetParent(parent.transform);
            // Set after parenting, so it is a world position; with Stage at the origin it is (1,
            // 2, 3) in local terms too, which 652 expects on the rig.
            placeholder.transform.position = new Vector3(1, 2, 3);
            var cameraChild = new GameObject("Reticle").transform;
            cameraChild.localPosition = new Vector3(0, 0, 2);
            var rigChild = new GameObject("Light").transform;
            // The private arrays are filled by reflection; the null entry must not stop
            // Initialize, since the test goes on to check its results.
            typeof(CameraRigPlaceholder).GetField("_cameraChildren", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(placeholder, new[] { cameraChild, null });
            typeof(CameraRigPlaceholder).GetField("_cameraRigChildren", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(placeholder, new[] { rigChild });
            var raised = 0;
            placeholder.OnCameraRigInitialized = new UnityEngine.Events.UnityEvent();
            // Counts raises; 650 expects exactly one.
            placeholder.OnCameraRigInitialized.AddListener(() => raised++);

            placeholder.Initialize();

            // The implicit bool operator is false for a destroyed object, so this checks that the
            // placeholder component is gone once Initialize returns.
            Assert.False(placeholder);
            Assert.Equal(1, raised);
            var rig = parent.transform.Find("CustomRig");
            Assert.Equal(new Vector3(1, 2, 3), rig.position);
            var clone = InteractionContext.MainCameraTransform.Find("Reticle");
            // The camera child is copied rather than moved, and the copy keeps its local offset
            // (0, 0, 2) under the main camera.
            Assert.NotSame(cameraChild, clone);
            Assert.Equal(new Vector3(0, 0, 2), clone.localPosition);
            Assert.NotNull(rig.Find("Light"));
            // The context started with the custom settings also holds its own copy of the rig.
            Assert.NotNull(context.transform.Find("CustomRig"));
        }

        [Fact]
        public void WithoutAPrefabThePlaceholderStays()
        {
            var placeholder = new GameObject("CameraRigPlaceholder").AddComponent<CameraRigPlaceholder>();
            // Nothing is registered for the rig path here, so Resources.Load gives null and the
            // placeholder must survive.
            placeholder.Initialize();
            Assert.True(placeholder);
        }
    }

    public class InteractionContextTests : EngineTest
    {
        /// <summary>
        /// GameObject.Find needs an active object and returns the first match in creation order.
        /// </summary>
        private static T[] Modules<T>() => GameObject.Find("EventSystem").GetComponents<T>();

        [Fact]
        public void InitializeSetsUpTheCameraModulesAndCanvases()
        {
            var standalone = new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            var canvas = ExampleScene.BuildCanvas().GetComponentInParent<Canvas>();
            StartContext();

            Assert.Equal("Main Camera", InteractionContext.MainCamera.name);
            Assert.Same(InteractionContext.MainCamera, canvas.worldCamera);
            // GetComponents skips destroyed components, so an empty result shows the standalone
            // module was destroyed.
            Assert.Empty(standalone.GetComponents<StandaloneInputModule>());
            Assert.Empty(Modules<ControllerInputModule>());
            // Among all modules only GazeInputModule is enabled; 685 shows the ThinkReality module
            // exists exactly once.
            Assert.Equal(new[] { typeof(GazeInputModule) }, Modules<BaseInputModule>().Where(m => m.enabled).Select(m => m.GetType()));
            Assert.Single(Modules<ThinkRealityStandaloneInputModule>());
        }

        [Fact]
        public void WithoutMainCameraNothingIsSet()
        {
            var context = ExampleScene.BuildContext(Desktop);
            // Activating the object and running one frame lets its startup run before the explicit
            // call below.
            context.SetActive(true);
            Engine.Frame();

            // No main camera exists here, so initialization reports false and leaves the static
            // state unset.
            Assert.False(context.GetComponent<InteractionContext>().InitializeInteractionContext(InputModuleType.Gaze));
            Assert.Null(InteractionContext.MainCamera);
            Assert.False(InteractionContext.InitializeDone);
        }

        [Fact]
        public void AnA3DeviceGetsTheControllerModule()
        {
            // Android with a connected glass adds a controller module, yet it stays disabled
            // because the context does not start in controller mode.
            Application.platform = RuntimePlatform.Android;
            DeviceManager.GlassConnected = true;
            StartContext(Desktop);
            Assert.Single(Modules<ControllerInputModule>());
            Assert.False(Modules<ControllerInputModule>()[0].enabled);
        }

        [Fact]
        public void SwitchInputTypeEnablesThatModesRaycasters()
        {
            var raycaster = ExampleScene.BuildCanvas().GetComponentInParent<GraphicRaycaster>();
            var prefab = ExampleScene.BuildCanvas().GetComponentInParent<GraphicRaycaster>();
            prefab.gameObject.SetActive(false);
            // The second canvas becomes an inactive registered asset; 727 and 728 check that mode
            // switches leave it untouched.
            Resources.Register("Prefabs/Canvas", prefab.gameObject);
            var context = StartContext().GetComponent<InteractionContext>();
            var changes = new List<int>();
            // The listener is added after start, so only the three switches below are recorded:
            // Controller, MouseInput, Gaze give 1, 0, 2 at 739.
            context.InputModuleTypeChanged.AddListener(changes.Add);

            context.SwitchInputType(InputModuleType.Controller);
            var controllerRaycaster = raycaster.GetComponent<ControllerRaycaster>();
            Assert.True(controllerRaycaster.enabled);
            Assert.False(raycaster.enabled);
            Assert.True(context.ControllerObj.activeSelf);
            // In controller mode no input module stays enabled.
            Assert.DoesNotContain(Modules<BaseInputModule>(), m => m.enabled);
            Assert.True(prefab.enabled);
            Assert.Null(prefab.GetComponent<ControllerRaycaster>());

            context.SwitchInputType(InputModuleType.MouseInput);
            Assert.True(raycaster.enabled);
            Assert.False(controllerRaycaster.enabled);
            Assert.False(context.ControllerObj.activeSelf);
            Assert.True(Modules<ThinkRealityStandaloneInputModule>()[0].enabled);
            Assert.False(context.GetComponent<GazeInput>().enabled);

            context.SwitchInputType(InputModuleType.Gaze);
            Assert.True(context.GetComponent<GazeInput>().enabled);
            Assert.Equal(new[] { 1, 0, 2 }, changes);
        }

        [Fact]
        public void SceneChangeInControllerModeGivesNewCanvasesAControllerRaycaster()
        {
            var context = StartContext().GetComponent<InteractionContext>();
            context.SwitchInputType(InputModuleType.Controller);
            var canvas = ExampleScene.BuildCanvas().GetComponentInParent<Canvas>();

            // The test's expectations rely on the active-scene change making the context handle
            // canvases created after the switch to controller mode.
            SceneManager.SetActiveScene(SceneManager.CreateScene("Next"));

            Assert.True(canvas.GetComponent<ControllerRaycaster>().enabled);
            Assert.False(canvas.GetComponent<GraphicRaycaster>().enabled);
        }

        [Fact]
        public void CursorFillDurationMustBePositive()
        {
            var context = StartContext().GetComponent<InteractionContext>();
            context.SetCursorFillDuration(2.5f);
            // Zero and -1 are rejected, so the earlier 2.5 stays.
            context.SetCursorFillDuration(0);
            context.SetCursorFillDuration(-1);
            Assert.Equal(2.5f, InteractionContext.CursorFillDuration);
        }
    }
}
