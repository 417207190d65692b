using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Evritra.XR.Core
{
  /// <summary>
  /// Concrete non-generic subclasses, so these event signatures can be serialized and shown in the
  /// Inspector.
  /// </summary>
  public class UnityEventExtension
  {
    public class UnityEvent1 : UnityEvent<int> { }
    public class UnityEvent2 : UnityEvent<float[]> { }
    public class UnityEvent3 : UnityEvent<int, bool> { }
    public class UnityEvent4 : UnityEvent<float, float> { }
    public class UnityEvent5 : UnityEvent<float, float, int> { }
    public class HandleRaycastResultEvent : UnityEvent<RaycastResult> { }
  }

}
