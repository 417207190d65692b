/*
 * Declares concrete serializable UnityEvent subclasses for fixed argument lists, so fields of
 * these types can be stored by Unity's serializer and wired up in the Inspector.
 */
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Evritra.XR.Core
{
  public class UnityEventExtension
  {
    [Serializable]
    public class UnityEvent1 : UnityEvent<int> { }
    [Serializable]
    public class UnityEvent2 : UnityEvent<float[]> { }
    [Serializable]
    public class UnityEvent3 : UnityEvent<int, bool> { }
    [Serializable]
    public class UnityEvent4 : UnityEvent<float, float> { }
    [Serializable]
    public class UnityEvent5 : UnityEvent<float, float, int> { }
    [Serializable]
    public class HandleRaycastResultEvent : UnityEvent<RaycastResult> { }
  }

}
