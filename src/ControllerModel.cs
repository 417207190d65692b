/*
 * Drives one persistent controller model and its pointer line. Each frame it places the model at
 * the main camera position plus an offset, rotates it by the latest orientation sample, and lays a
 * LineRenderer along the resulting ray. Setup runs as a coroutine that waits for the interaction
 * context, reads the default line length and offset, optionally subscribes to raw orientation
 * arrays, and enables a ControllerRaycaster; Update does nothing until it finishes. Setting
 * RecenterControllerRayDirection turns the object toward the camera's view on the next Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evritra.XR.Core
{
  public class ControllerModel : Singleton<ControllerModel>
  {
    /// <summary>
    /// Default only; Initialize replaces it with the interaction context's ControllerDefaultOffset.
    /// </summary>
    private Vector3 _controllerOffset = new Vector3(0, -0.5f, 0);
    private Camera _mainCamera;
    /// <summary>
    /// Number of line segments; UpdateControllerPos clamps it to 2..20 every frame.
    /// </summary>
    public int PointerCountInControllerRay = 2;
    [System.NonSerialized]
    public Vector3 _startPos = Vector3.zero;
    [System.NonSerialized]
    public bool RecenterControllerRayDirection = false;
    public Vector3 ControllerRaycastPosition { get; private set; } = Vector3.zero;
    /// <summary>
    /// A sample whose x, y and z are all zero is treated as no data and is never applied.
    /// </summary>
    private Quaternion _oriQuat = new Quaternion(0, 0, 0, 0);
    private Quaternion _finalQuaternion = new Quaternion(0, 0, 0, 0);
    /// <summary>
    /// Reference pose captured while a recenter is pending; A6Quaternion measures later samples
    /// relative to it.
    /// </summary>
    private Quaternion _firstQuaternion = new Quaternion(0, 0, 0, 0);
    private bool _isA6Device;

    /// <summary>
    /// Default line length; _maxDistance holds the length actually drawn, which follows a raycast
    /// hit when one is known.
    /// </summary>
    private float _clipFar = 2f;
    private float _maxDistance = 2f;
    private bool _initializeDone = false;
    private Coroutine _recenter;
    private Vector3 _cameraForward = Vector3.zero; 
    public LineRenderer ControllerRayRender;
    public GameObject ControllerCubeModel;
    public Ray ControllerRay;

    protected void Start()
    {
      StartCoroutine(Initialize());
      DontDestroyOnLoad(gameObject);
    }

    public void OnEnable()
    {
      // After setup, re-enabling schedules a recenter unless the platform check in Initialize set
      // _isA6Device.
      if (_initializeDone && !_isA6Device)
      {
        _recenter = StartCoroutine(RecenterAfterEnable());
      }
    }

    public void OnDisable()
    {
      if (_initializeDone && !_isA6Device && _recenter != null)
      {
        StopCoroutine(_recenter);
      }
    }

    private IEnumerator RecenterAfterEnable()
    {
      // The flag is set at the end of the frame after enabling, so the turn happens in the Update
      // that follows.
      yield return null;
      yield return new WaitForEndOfFrame();
      RecenterControllerRayDirection = true;
    }

    private IEnumerator Initialize()
    {
      // When the controller input module is already active one frame is enough; otherwise setup
      // waits until the interaction context reports InitializeDone.
      if (InteractionContext.Instance != null && InteractionContext.CurrentInputModuleType == InputModuleType.Controller)
      {
        yield return null;
      }
      else
      {
        yield return new WaitUntil(() => InteractionContext.InitializeDone);
      }
      _clipFar = InteractionContext.Instance.ControllerLineDefaultDistance;
      _controllerOffset = InteractionContext.Instance.ControllerDefaultOffset;

      _maxDistance = _clipFar;
      InitializePosition();

      _mainCamera = InteractionContext.MainCamera;
      _isA6Device = (PlatformSettings.Platform.PlatformType == TargetPlatform.ThinkReality);
      // Raw arrays drive _finalQuaternion only in this mode, and OnDestroy removes the listener
      // under the same condition.
      if (InputDataManager.Instance.UseRawDataInController)
        InputDataManager.Instance.AddQuaternionChangeListener(RawQuaternion);

      InitializeRayCaster();

      // Set last, so Update, OnEnable and OnDisable ignore the object until every field above is
      // filled.
      _initializeDone = true;
      Debug.Log("ControllerModel initialize done");
    }

    private void InitializePosition()
    {
      _startPos = InteractionContext.MainCameraTransform.position;
      _startPos += _controllerOffset;

      ControllerCubeModel.transform.position = _startPos;
      ControllerRay.origin = _startPos;
      ControllerRayRender.SetPosition(0, _startPos);
    }

    private void InitializeRayCaster()
    {
      if (!transform.GetComponent<ControllerRaycaster>())
      {
        gameObject.AddComponent<ControllerRaycaster>();
      }
      transform.GetComponent<ControllerRaycaster>().enabled = true;
    }

    protected override void OnDestroy()
    {
      if (InputDataManager.Instance.UseRawDataInController)
        InputDataManager.Instance.RemoveQuaternionListener(RawQuaternion);
    }

    public void Update()
    {
      if (_mainCamera == null || !_initializeDone)
      {
        return;
      }

      if (RecenterControllerRayDirection == true)
      {
        _cameraForward = Camera.main.transform.forward;
        //thread reality 相機的視角是水平 偏差要抵銷掉
        if (_clipFar != 0 && _clipFar < Camera.main.farClipPlane)
        {
          // The ray starts below the camera by the offset, so forward is tilted up to compensate.
          // With an offset y of -0.5 and a length of 2, y rises by 0.25, aiming at camera height 2
          // units ahead.
          _cameraForward.y -= _controllerOffset.y / _clipFar;
        }
        transform.forward = _cameraForward;
        // Cleared after use, so each request turns the object once.
        RecenterControllerRayDirection = false;
      }

      _maxDistance = _clipFar;
      ControllerCubeModel.transform.localRotation = _finalQuaternion;
      ControllerRay.direction = ControllerCubeModel.transform.forward;
      // A nonzero z of the input module's raycast point counts as a hit. Hits closer than 0.5 keep
      // the default length, and any farther hit sets the line length to its distance.
      if (ControllerInputModule.RaycastingPoint.z != 0)
      {
        var rayDistance = Vector3.Distance(ControllerInputModule.RaycastingPoint, ControllerRay.origin);
        if (rayDistance < 0.5f)
        {
          _maxDistance = _clipFar;
        }
        else
        {
          _maxDistance = rayDistance;
        }
      }

      UpdateControllerPos();
    }

    private void UpdateControllerPos()
    {
      _startPos = InteractionContext.MainCameraTransform.position;
      _startPos += _controllerOffset;

      ControllerCubeModel.transform.position = _startPos;
      ControllerRay.origin = _startPos;

      //LINE VISUALIZATION SECTION
      if (PointerCountInControllerRay < 2)
      {
        PointerCountInControllerRay = 2;
      }
      else if (PointerCountInControllerRay > 20)
      {
        PointerCountInControllerRay = 20;
      }
      // There is one more position than segments: index 0 is the start and index
      // PointerCountInControllerRay is the end.
      ControllerRayRender.positionCount = PointerCountInControllerRay + 1;

      ControllerRayRender.SetPosition(0, _startPos);
      for (int counter = 1; counter < PointerCountInControllerRay; counter++)
      {
        // Points are spaced evenly: with 4 segments and length 2, the inner points lie 0.5, 1 and
        // 1.5 along the ray.
        ControllerRayRender.SetPosition(counter, ControllerRay.GetPoint(_maxDistance * counter / PointerCountInControllerRay));
      }

      ControllerRayRender.SetPosition(PointerCountInControllerRay, ControllerRay.GetPoint(_maxDistance));
    }

    private void A6Quaternion(float[] quat)
    {
      // The incoming array is reordered into x, y, z, w from indices 1, 2, 0 and 3.
      _oriQuat.Set(quat[1], quat[2], quat[0], quat[3]);

      if (!DataValid(_oriQuat))
      {
        return;
      }

      CheckResetFirstPose(_oriQuat);

      // Removing the reference pose gives the rotation since the last recenter; pitch and yaw are
      // then negated while roll is kept.
      var finalQuaternion = Quaternion.Inverse(_firstQuaternion) * _oriQuat;
      _finalQuaternion = Quaternion.Euler(-finalQuaternion.eulerAngles.x, -finalQuaternion.eulerAngles.y, finalQuaternion.eulerAngles.z);
    }

    private void RawQuaternion(float[] quatArr)
    {
      _oriQuat = new Quaternion(quatArr[0], quatArr[1], quatArr[2], quatArr[3]);

      if (!DataValid(_oriQuat))
      {
        return;
      }
      _finalQuaternion = _oriQuat;
    }

    private bool DataValid(Quaternion quat)
    {
      // Only the vector part is checked, so the identity rotation (0, 0, 0, 1) is rejected as
      // well.
      if (quat.x == 0 && quat.y == 0 && quat.z == 0)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    private void CheckResetFirstPose(Quaternion inputQuat)
    {
      if (RecenterControllerRayDirection == true)
      {
        _firstQuaternion = inputQuat;
      }
    }

  }

}
