namespace Evritra.XR.Core.Example
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Builds in code what a Unity scene and its Resources folder would hold for the toolkit.
    /// </summary>
    public static class ExampleScene
    {
        /// <summary>
        /// Registers the prefabs that the toolkit loads: the camera rig "LarCameraDefault" with its
        /// "Main Camera", and "Prefabs/Controller" with its ControllerModel, line and cube. Prefabs are
        /// kept under an inactive object, so they never wake.
        /// </summary>
        public static void RegisterPrefabs()
        {
            var assets = new GameObject("Assets");
            assets.SetActive(false);

            var rig = Child(assets, "LarCameraDefault");
            Child(rig, "Main Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
            Resources.Register("LarCameraDefault", rig);

            var controller = Child(assets, "Controller");
            var model = controller.AddComponent<ControllerModel>();
            model.ControllerRayRender = controller.AddComponent<LineRenderer>();
            model.ControllerCubeModel = Child(controller, "Cube");
            Resources.Register("Prefabs/Controller", controller);
        }

        public static PlatformSettings.PlatformConfig Platform(TargetPlatform type, InteractionType interaction, params string[] deviceModel)
        {
            return new PlatformSettings.PlatformConfig { PlatformType = type, InteractionType = interaction, DeviceModel = deviceModel };
        }

        /// <summary>
        /// The "Context": PlatformSettings with Desktop as the editor's platform and the platform
        /// configs as the Inspector sets them,
        /// InteractionContext, and a child "CameraRigPlaceholder". It stays inactive until the host
        /// activates it, as a scene wakes when it loads.
        /// </summary>
        public static GameObject BuildContext(params PlatformSettings.PlatformConfig[] platforms)
        {
            var context = new GameObject("Context");
            context.SetActive(false);
            var settings = context.AddComponent<PlatformSettings>();
            settings.EditorPlatform = TargetPlatform.Desktop;
            settings.Platforms = new PlatformSettings.PlatformConfigs();
            foreach (var platform in platforms)
            {
                settings.Platforms.Add(platform.PlatformType.ToString(), platform);
            }
            context.AddComponent<InteractionContext>();
            Child(context, "CameraRigPlaceholder").AddComponent<CameraRigPlaceholder>();
            return context;
        }

        /// <summary>
        /// A world-space canvas 2 m wide, 2.5 m in front of the camera, with a GraphicRaycaster and a
        /// 0.8 m by 0.4 m button at its centre.
        /// </summary>
        public static Button BuildCanvas()
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
            canvas.transform.position = new Vector3(0, 0, 2.5f);
            canvas.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(200, 100);

            var button = new GameObject("Button", typeof(RectTransform), typeof(Image), typeof(Button));
            button.transform.SetParent(canvas.transform, false);
            ((RectTransform)button.transform).sizeDelta = new Vector2(80, 40);
            return button.GetComponent<Button>();
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
