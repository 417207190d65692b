/*
 * Drives the example scene as an A3 headset whose controller comes online. ConnectController sets
 * the Android platform, the device model and the glasses flag, builds the button and the context,
 * then reports the controller ready through ControllerInput callbacks. Each test then feeds
 * orientations through Point, plus key or connection callbacks, advancing the engine frame by
 * frame. It checks the active input module, the ray line's positions and the events the button's
 * Recorder saw.
 */
using Evritra.XR.Core.Example;
using UnityEngine;
using Xunit;
using DeviceManager = com.evritra.xrtoolkit.plugin.DeviceManager;

namespace Evritra.XR.Core.Tests
{
    public class ControllerTests : EngineTest
    {
        private Recorder _button;
        private InteractionContext _context;
        private ControllerInput _device;

        /// <summary>An A3 on Android with the glasses on and the controller connected (STATE_ON_DEVICE_READY).</summary>
        private ControllerModel ConnectController()
        {
            Application.platform = RuntimePlatform.Android;
            SystemInfo.deviceModel = "ThinkReality A3";
            DeviceManager.GlassConnected = true;
            _button = BuildButton();
            _context = StartContext(ExampleScene.Platform(TargetPlatform.ThinkRealityA3, InteractionType.Gaze, "A3")).GetComponent<InteractionContext>();
            _device = _context.GetComponent<ControllerInput>();
            _device.OnConnectionStateChanged((int)ControllerConnectionState.STATE_ON_DEVICE_READY);
            // The frames let the ready state take effect, since the first test checks the switch
            // to the controller right after.
            Engine.Frames(3);
            return ControllerModel.Instance;
        }

        private void Point(Quaternion orientation)
        {
            // The orientation goes in x, y, z, w order.
            _device.OnQuaternionChanged(new[] { orientation.x, orientation.y, orientation.z, orientation.w }, 0);
            Engine.Frames(2);
        }

        [Fact]
        public void ConnectingTheControllerSwitchesToItAndItsKeysClick()
        {
            var model = ConnectController();

            Assert.Equal(InputModuleType.Controller, InteractionContext.CurrentInputModuleType);
            Assert.Equal("Controller", _context.ControllerObj.name);
            Assert.True(model.ControllerRayRender);
            // A pitch of -11.31 degrees tilts the ray up by a slope of about 0.2, so from its
            // start height of -0.5 it reaches y 0 at z 2.5, which is where the ray test finds the
            // hit.
            Point(Quaternion.Euler(-11.31f, 0, 0));
            _device.OnSingleKeyDown((int)A3GlassKey.KeyCenter);
            Engine.Frame();
            _device.OnSingleKeyUp((int)A3GlassKey.KeyCenter);
            Engine.Frame();
            Assert.Equal(1, _button.Count("click"));

            Engine.Pause(true);
            Assert.True(_context.ControllerConnected);
            // A connection state of 0, sent while paused, drops back to gaze within one frame and
            // deactivates the controller object.
            _device.OnConnectionStateChanged(0);
            Engine.Frame();
            Assert.Equal(InputModuleType.Gaze, InteractionContext.CurrentInputModuleType);
            Assert.False(_context.ControllerObj.activeSelf);
        }

        [Fact]
        public void TheRayIsDrawnToItsHitOrAtItsDefaultLength()
        {
            var model = ConnectController();
            var line = model.ControllerRayRender;
            var start = new Vector3(0, -0.5f, 0);

            // Yawed 90 degrees, the ray misses, so RaycastingPoint stays zero and the line runs
            // the default 2 units along +x from (0, -0.5, 0).
            Point(Quaternion.Euler(0, 90, 0));
            Assert.Equal(Vector3.zero, ControllerInputModule.RaycastingPoint);
            AssertNear(start, line.GetPosition(0));
            AssertNear(start + new Vector3(2, 0, 0), line.GetPosition(line.positionCount - 1));

            Point(Quaternion.Euler(-11.31f, 0, 0));
            Assert.Equal(2.5f, ControllerInputModule.RaycastingPoint.z, 3);
            Assert.Equal(0f, ControllerInputModule.RaycastingPoint.y, 2);
            AssertNear(ControllerInputModule.RaycastingPoint, line.GetPosition(line.positionCount - 1));
            // The first enter comes before the ray is turned away; the exit and the second enter
            // follow the two Point calls.
            Assert.Equal(new[] { "enter", "exit", "enter" }, _button.Events);

            // A unit box centred at z 1.5 spans z 1 to 2 and y -0.8 to 0.2. The ray is at y -0.3
            // when it reaches z 1, so it now stops on the box's near face and the button gets an
            // exit.
            new GameObject("Box", typeof(BoxCollider)).transform.position = new Vector3(0, -0.3f, 1.5f);
            Engine.Frames(2);
            Assert.Equal(1f, ControllerInputModule.RaycastingPoint.z, 3);
            Assert.Equal("exit", _button.Events[3]);
        }

        [Fact]
        public void RecenterAlignsTheRayWithTheCamera()
        {
            var model = ConnectController();
            InteractionContext.MainCameraTransform.rotation = Quaternion.Euler(0, 90, 0);

            // The flag asks for one recenter: the frame clears it and turns the model to the
            // camera's +x heading, rising 0.25 per unit.
            model.RecenterControllerRayDirection = true;
            Engine.Frame();

            Assert.False(model.RecenterControllerRayDirection);
            AssertNear(new Vector3(1, 0.25f, 0).normalized, model.transform.forward);
        }
    }
}
