// Stand-in for the Unity engine: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        /// <summary>Listeners in the order they were added.</summary>
        protected readonly List<Delegate> _calls = new List<Delegate>();
        protected Delegate[] Calls => _calls.ToArray();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveListener(UnityAction call) => _calls.Remove(call);
        public void Invoke() { foreach (UnityAction call in Calls) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls) call(arg0); }
    }

    /// <summary>
    /// This stub has no AddListener, RemoveListener or Invoke, which Unity's two- and
    /// three-argument events have.
    /// </summary>
    public class UnityEvent<T0, T1> : UnityEventBase { }

    public class UnityEvent<T0, T1, T2> : UnityEventBase { }
}
