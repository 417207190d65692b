namespace Evritra.XR.Core.Example
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Plays the host's part: builds the scene, starts it, runs frames while the user looks straight
    /// ahead at a button, and prints what the toolkit did.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ExampleScene.RegisterPrefabs();
            var button = ExampleScene.BuildCanvas();
            button.onClick.AddListener(() => Console.WriteLine($"Button clicked by gaze after {Time.time:F2} s"));
            var context = ExampleScene.BuildContext(ExampleScene.Platform(TargetPlatform.Desktop, InteractionType.Gaze));

            context.SetActive(true);
            Engine.Frame();
            Console.WriteLine($"Platform: {PlatformSettings.Platform.PlatformType}, interaction {PlatformSettings.InteractionType}");
            Console.WriteLine($"Camera rig: {InteractionContext.MainCameraTransform.parent.name}, camera \"{InteractionContext.MainCamera.name}\"");
            Console.WriteLine($"Input: {InteractionContext.CurrentInputModuleType}, fill duration {InteractionContext.CursorFillDuration} s");

            Engine.Frames(90);
        }
    }
}
