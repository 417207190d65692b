/*
 * Checks how PlatformSettings picks a config at start. It goes by Application.platform and the
 * device model, matching each config's models as a regular expression or as exact text, and takes
 * the A3 config only when the glasses report connected. It also checks the values published
 * statically afterwards, the fallback when nothing matches and that only one instance survives.
 * The glass-detection and Android-permission helpers are tested without a started context.
 */
using System.Threading.Tasks;
using Evritra.XR.Core.Example;
using UnityEngine;
using UnityEngine.Android;
using Xunit;
using DeviceManager = com.evritra.xrtoolkit.plugin.DeviceManager;

namespace Evritra.XR.Core.Tests
{
    public class PlatformSettingsTests : EngineTest
    {
        private static PlatformSettings.PlatformConfig Config(TargetPlatform type, params string[] models) =>
            ExampleScene.Platform(type, InteractionType.Gaze, models);

        [Fact]
        public void StartResolvesTheEditorPlatformAndStartsGaze()
        {
            var desktop = Desktop;
            // The chosen config is stored as this same object, and its scale is published while
            // PositionZ stays 2.5 and the reticle sits at 2.49.
            desktop.Scale = 0.5f;
            StartContext(desktop);

            Assert.Same(desktop, PlatformSettings.Platform);
            Assert.Equal((0.5f, 2.5f, 2.49f), (PlatformSettings.Scale, PlatformSettings.PositionZ, PlatformSettings.ReticlePositionZ));
            Assert.Equal(InteractionType.Gaze, PlatformSettings.InteractionType);
            Assert.Equal(LogType.Log, Debug.unityLogger.filterLogType);
            Assert.True(InteractionContext.InitializeDone);
            Assert.Equal(InputModuleType.Gaze, InteractionContext.CurrentInputModuleType);
        }

        [Theory]
        [InlineData("HoloLens 2", TargetPlatform.HoloLens)]
        [InlineData("Phone (v2)", TargetPlatform.Handheld)]
        [InlineData("Unknown", TargetPlatform.Desktop)]
        public void DeviceResolvesByModelAsRegexOrExactText(string model, TargetPlatform expected)
        {
            Application.platform = RuntimePlatform.WindowsPlayer;
            SystemInfo.deviceModel = model;
            // As a regex, "Phone (v2)" would match "Phone v2" rather than this model, so it
            // matches by exact text; "Unknown" falls to the Desktop config, which lists no models.
            StartContext(Config(TargetPlatform.HoloLens, "^HoloLens"), Config(TargetPlatform.Handheld, "Phone (v2)"), Config(TargetPlatform.Desktop));
            Assert.Equal(expected, PlatformSettings.Platform.PlatformType);
        }

        [Fact]
        public void A3ConfigNeedsTheGlasses()
        {
            Application.platform = RuntimePlatform.Android;
            SystemInfo.deviceModel = "ThinkReality A3";
            StartContext(Config(TargetPlatform.ThinkRealityA3, "A3"), Config(TargetPlatform.Handheld));
            Assert.Equal(TargetPlatform.Handheld, PlatformSettings.Platform.PlatformType);

            // The second start repeats the setup on a fresh engine, this time with the glasses
            // flag set.
            Engine.Reset();
            Application.platform = RuntimePlatform.Android;
            SystemInfo.deviceModel = "ThinkReality A3";
            DeviceManager.GlassConnected = true;
            StartContext(Config(TargetPlatform.ThinkRealityA3, "A3"), Config(TargetPlatform.Handheld));
            Assert.Equal(TargetPlatform.ThinkRealityA3, PlatformSettings.Platform.PlatformType);
        }

        [Fact]
        public void UnresolvedPlatformFallsBackToDefaults()
        {
            // With a non-debug build and no matching config, Platform is null, the scale falls
            // back to 1 and the log filter rises to Warning.
            Debug.isDebugBuild = false;
            StartContext(Config(TargetPlatform.Handheld));

            Assert.Null(PlatformSettings.Platform);
            Assert.Equal((1f, 2.5f, 2.49f), (PlatformSettings.Scale, PlatformSettings.PositionZ, PlatformSettings.ReticlePositionZ));
            Assert.Equal(LogType.Warning, Debug.unityLogger.filterLogType);
        }

        [Fact]
        public void SecondSettingsInPlayDestroysItself()
        {
            var first = StartContext().GetComponent<PlatformSettings>();
            var second = new GameObject("Context 2");
            var copy = second.AddComponent<PlatformSettings>();

            // Unity's bool conversion is false for destroyed objects, so both the new settings and
            // its GameObject are gone, and the first stays the Instance.
            Assert.False(second);
            Assert.False(copy);
            Assert.Same(first, PlatformSettings.Instance);
        }

        [Fact]
        public void TouchStartsMouseInput()
        {
            var context = ExampleScene.BuildContext(Desktop);
            context.GetComponent<PlatformSettings>().EditorInteraction = InteractionType.Touch;
            ExampleScene.RegisterPrefabs();
            context.SetActive(true);
            Engine.Frame();
            Assert.Equal(InputModuleType.MouseInput, InteractionContext.CurrentInputModuleType);
        }

        [Fact]
        public void GetPlatformsOnlyInTheWindowsEditor()
        {
            var settings = StartContext().GetComponent<PlatformSettings>();
            // One platform is listed under the starting editor platform and none once the platform
            // is LinuxEditor.
            Assert.Single(settings.GetPlatforms());
            Application.platform = RuntimePlatform.LinuxEditor;
            Assert.Empty(settings.GetPlatforms());
        }

        [Fact]
        public void GlassesAreSeenThroughThePluginOnAndroid()
        {
            DeviceManager.GlassConnected = true;
            // The plugin's glasses flag counts only on Android.
            Assert.False(PlatformSettings.IsA3GlassConnected());
            Application.platform = RuntimePlatform.Android;
            Assert.True(PlatformSettings.IsA3GlassConnected());
            DeviceManager.GlassConnected = false;
            Assert.False(PlatformSettings.IsA3GlassConnected());
        }

        [Fact]
        public async Task PermissionOnAndroidWaitsForTheGrant()
        {
            // Off Android the permission is granted at once. On Android it fails after a
            // 0.1-second timeout and waits up to 10 seconds for a grant; once granted, it succeeds
            // even with a zero timeout.
            Assert.True(await PermissionHelper.GetPermission("CAMERA"));
            Application.platform = RuntimePlatform.Android;
            Assert.False(await PermissionHelper.GetPermission("CAMERA", 0.1f));

            var waiting = PermissionHelper.GetPermission("CAMERA", 10f);
            Assert.False(waiting.IsCompleted);
            Permission.Grant("CAMERA");
            Assert.True(await waiting);
            Assert.True(await PermissionHelper.GetPermission("CAMERA", 0f));
        }
    }
}
