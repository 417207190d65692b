/*
 * Covers the inputs that are neither gaze nor controller. These are mouse pointing in the editor
 * with Touch interaction, mouse-look turning the camera, the gyro driving a handheld's camera with
 * a Menu-key recentre, and the keys and touches that TouchInput reads as a touch start or end.
 * Each test sets the fake Input fields, advances frames and checks the camera rotation or the
 * button's events.
 */
using Evritra.XR.Core.Example;
using UnityEngine;
using Xunit;

namespace Evritra.XR.Core.Tests
{
    public class MouseAndHeadTests : EngineTest
    {
        [Fact]
        public void MouseMovesOverTheButtonClicksItAndLeavesIt()
        {
            var button = BuildButton();
            // The context is built directly, not through StartContext, so EditorInteraction can be
            // set to Touch before activation.
            var context = ExampleScene.BuildContext(Desktop);
            context.GetComponent<PlatformSettings>().EditorInteraction = InteractionType.Touch;
            ExampleScene.RegisterPrefabs();
            context.SetActive(true);

            // At (960, 540) the pointer is over the button, giving enter. Moving with the button
            // held gives move, the release gives click, and moving to (10, 10) gives exit.
            Input.mousePosition = new Vector3(960, 540, 0);
            Engine.Frame();
            Input.mousePosition = new Vector3(970, 545, 0);
            Input.MouseButtonsDown.Add(0);
            Engine.Frame();
            Input.MouseButtonsUp.Add(0);
            Engine.Frame();
            Input.mousePosition = new Vector3(10, 10, 0);
            Engine.Frame();

            Assert.Equal(new[] { "enter", "move", "click", "exit" }, button.Events);
        }

        [Fact]
        public void MouseLookTurnsTheCameraInTheEditor()
        {
            StartContext();
            Input.Axes["Mouse X"] = 5;
            Input.Axes["Mouse Y"] = 2;
            Engine.Frame();

            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            // 5 on Mouse X gives a yaw of 10, and 2 on Mouse Y gives a pitch of -4, shown as 356.
            AssertNear(new Vector3(356, 10, 0), InteractionContext.MainCameraTransform.rotation.eulerAngles);

            for (var i = 0; i < 3; i++)
            {
                Input.Axes["Mouse Y"] = 20;
                Engine.Frame();
            }
            // Three more frames at 20 would take the pitch to -124, but it stops at -90 (shown as
            // 270), and the yaw stays at 10.
            AssertNear(new Vector3(270, 10, 0), InteractionContext.MainCameraTransform.rotation.eulerAngles);
        }

        [Fact]
        public void GyroTurnsThePhonesCameraAndMenuRecentres()
        {
            Application.platform = RuntimePlatform.Android;
            Input.gyro.attitude = Quaternion.Euler(10, 20, 30);
            StartContext(ExampleScene.Platform(TargetPlatform.Handheld, InteractionType.Gaze));
            Engine.Frame();
            var camera = InteractionContext.MainCameraTransform;
            Assert.True(Input.gyro.enabled && Input.compensateSensors);
            // The first attitude serves as the reference, so the camera starts level.
            Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, camera.rotation), 2);

            Input.gyro.attitude = Quaternion.Euler(10, 70, 30);
            Engine.Frame();
            // A 50-degree yaw change shows 10 degrees after one frame and the full 50 after 60
            // more.
            Assert.Equal(10f, Quaternion.Angle(Quaternion.identity, camera.rotation), 1);
            Engine.Frames(60);
            Assert.Equal(50f, Quaternion.Angle(Quaternion.identity, camera.rotation), 1);

            // Releasing Menu recentres, easing the camera back to level over the following frames.
            Input.KeysUp.Add(KeyCode.Menu);
            Engine.Frames(60);
            Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, camera.rotation), 1);
        }

        [Fact]
        public void TouchStartsAndEndsByKeyOrTouch()
        {
            foreach (var key in new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 })
            {
                Input.KeysDown.Add(key);
                Assert.True(TouchInput.TouchStart());
                Assert.False(TouchInput.TouchEnd());
                // The lists are cleared by hand so each check sees a single key edge.
                Input.KeysDown.Clear();
                Input.KeysUp.Add(key);
                Assert.True(TouchInput.TouchEnd());
                Assert.False(TouchInput.TouchStart());
                Input.KeysUp.Clear();
            }
            Assert.False(TouchInput.TouchStart() || TouchInput.TouchEnd());
            Input.Touches.Add(new Touch { phase = TouchPhase.Began });
            Assert.True(TouchInput.TouchStart());
            Assert.False(TouchInput.TouchEnd());
            Input.Touches[0] = new Touch { phase = TouchPhase.Ended };
            Assert.True(TouchInput.TouchEnd());
        }
    }
}
