/*
 * Swaps this placeholder for a camera rig prefab, loaded from Resources by the platform's
 * CameraRigName or by a default name when that is empty. The rig is created at the placeholder's
 * pose under the same parent. Clones of the configured transforms go under the main camera and
 * under the rig, the placeholder is destroyed, and OnCameraRigInitialized is raised. If loading
 * fails, Initialize stops with nothing changed.
 */
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace Evritra.XR.Core
{
  public class CameraRigPlaceholder : MonoBehaviour
  {
    public UnityEvent OnCameraRigInitialized;
    [SerializeField] private Transform[] _cameraChildren;
    [SerializeField] private Transform[] _cameraRigChildren;
    private const string DefaultCameraRig = "LarCameraDefault";

    private Transform _transform;
    private GameObject _instance;

    private async Task<bool> InitializePrefab()
    {
      string prefabName = PlatformSettings.Platform?.CameraRigName;
      if (string.IsNullOrEmpty(prefabName))
      {
        prefabName = DefaultCameraRig;
      }
      var prefab = Resources.Load<GameObject>(prefabName);

      if (!prefab)
      {
        return false;
      }

      _instance = Object.Instantiate(prefab, _transform.position, _transform.rotation, _transform.parent);
      _instance.name = prefab.name;

      return true;
    }

    public async void Initialize()
    {
      // Initialize may run before Awake has cached the transform, so it is cached here as well.
      if (!_transform)
      {
        _transform = transform;
      }

      if (!await InitializePrefab())
      {
        return;
      }

      ReparentChildren(_cameraChildren, InteractionContext.MainCameraTransform);
      ReparentChildren(_cameraRigChildren, _instance.transform);

      DestroyImmediate(gameObject);

      OnCameraRigInitialized?.Invoke();
    }

    private void ReparentChildren(Transform[] children, Transform parent)
    {
      if (children == null)
      {
        return;
      }
      for (var i = 0; i < children.Length; i++)
      {
        var child = children[i];
        if (child == null)
        {
          continue;
        }
        // The configured children are cloned, not moved, so the originals stay where they are.
        var newChild = Instantiate(child);
        if (!newChild)
        {
          Debug.LogError("Instantiate " + child.name + " failed.");
        }
        else
        {
          if (!string.IsNullOrEmpty(child.name))
          {
            newChild.name = child.name;
          }
          // SetParent keeps the world pose by default, which would change local values. Saving and
          // restoring them keeps each clone's local offset under its new parent. Scale is not
          // restored.
          var t = newChild.localPosition;
          var r = newChild.localRotation;
          newChild.SetParent(parent);
          newChild.localPosition = t;
          newChild.localRotation = r;
        }
      }
    }

    [Obfuscation(Exclude = true)]
    protected void Awake()
    {
      _transform = transform;
    }
  }
}
