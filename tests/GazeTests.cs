/*
 * Checks gaze input in the example scene, where the button lies in the camera's initial line of
 * sight, so gazing alone enters it and, after a dwell, clicks it. The tests alter the dwell
 * through the context's delay, gaze-mode and auto-trigger calls, swap in a recording cursor prefab
 * and vary the WSA platform. They count what the button's and cursor's Recorders saw after given
 * numbers of frames.
 */
using UnityEngine;
using Xunit;

namespace Evritra.XR.Core.Tests
{
    public class GazeTests : EngineTest
    {
        [Fact]
        public void GazingAtTheButtonClicksItOnceAfterTheFillDuration()
        {
            var button = BuildButton();
            StartContext();

            // 50 frames fall short of the dwell and 65 pass it; a further 120 add no click, so one
            // steady gaze clicks once.
            Engine.Frames(50);
            Assert.Equal(0, button.Count("click"));
            Engine.Frames(15);
            Assert.Equal(1, button.Count("click"));
            Engine.Frames(120);
            Assert.Equal(1, button.Count("click"));
        }

        [Fact]
        public void DelayAndRepeatedGazeRuleTheDwellClick()
        {
            var button = BuildButton();
            var context = StartContext().GetComponent<InteractionContext>();

            // The delay pushes the first click past 80 frames but not past 100.
            context.DelayTriggerClick(1.5f);
            Engine.Frames(80);
            Assert.Equal(0, button.Count("click"));
            Engine.Frames(20);
            Assert.Equal(1, button.Count("click"));

            // RepeatedGaze keeps clicking while the gaze stays on the button, giving three more
            // clicks in 130 frames.
            context.SetGazeMode(GazeMode.RepeatedGaze);
            Engine.Frames(130);
            Assert.Equal(4, button.Count("click"));
        }

        [Fact]
        public void WithoutAutoTriggerOnlyTouchClicks()
        {
            var button = BuildButton();
            StartContext().GetComponent<InteractionContext>().SetAutoTriggerPointerEvent(false);

            Engine.Frames(120);
            Assert.Equal(0, button.Count("click"));
            Input.KeysDown.Add(KeyCode.Return);
            Engine.Frame();
            Input.KeysUp.Add(KeyCode.Return);
            Engine.Frame();
            Assert.Equal(1, button.Count("click"));
        }

        [Fact]
        public void EnterExitAndTheCursorsState()
        {
            var button = BuildButton();
            var holder = new GameObject("Assets");
            // The inactive holder keeps the template itself inactive; the context's instance,
            // parented to the camera as asserted below, is the one that records.
            holder.SetActive(false);
            var cursorPrefab = new GameObject("GazeCursorDefault", typeof(Recorder));
            cursorPrefab.transform.SetParent(holder.transform);
            Resources.Register("Prefabs/GazeCursorDefault", cursorPrefab);
            var context = StartContext().GetComponent<InteractionContext>();
            var cursor = context.GazeCursorObj.GetComponent<Recorder>();
            Assert.Same(InteractionContext.MainCameraTransform, context.GazeCursorObj.transform.parent);

            Engine.Frames(3);
            Assert.Equal(new[] { "enter" }, button.Events);
            Assert.Equal(new[] { "cursor idle", "cursor enter Button True True", "cursor hover", "dwell 0.02" }, cursor.Events.GetRange(0, 4));

            // Turning the camera 90 degrees takes the gaze off the button within one frame.
            InteractionContext.MainCameraTransform.rotation = Quaternion.Euler(0, 90, 0);
            var count = cursor.Events.Count;
            Engine.Frame();
            Assert.Equal(new[] { "enter", "exit" }, button.Events);
            Assert.Equal(new[] { "cursor exit Button", "cursor idle" }, cursor.Events.GetRange(count, 2));

            // Switching away and back disables and re-enables the cursor at once, without running
            // a frame.
            context.SwitchInputType(InputModuleType.MouseInput);
            context.SwitchInputType(InputModuleType.Gaze);
            Assert.Equal(new[] { "cursor disabled", "cursor enabled" }, cursor.Events.GetRange(count + 2, 2));
        }

        [Theory]
        [InlineData(RuntimePlatform.WSAPlayerARM, 1)]
        [InlineData(RuntimePlatform.WSAPlayerX64, 0)]
        public void OnlyWsaArmProjectsTheCamerasForward(RuntimePlatform platform, int entered)
        {
            Application.platform = platform;
            var button = BuildButton();
            StartContext(Example.ExampleScene.Platform(TargetPlatform.HoloLens, InteractionType.Gaze));

            // The screen size is set after start; only on WSAPlayerARM does the gaze reach the
            // button in the frames that follow.
            Screen.width = 1000;
            Screen.height = 500;
            Engine.Frames(3);
            Assert.Equal(entered, button.Count("enter"));
        }
    }
}
