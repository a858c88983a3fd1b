// Stand-in for Unity's UnityEngine.Events.UnityEvent and UnityAction (stubs/Unity): listeners added in code, invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> _calls = new();
        public void AddListener(UnityAction call) => _calls.Add(call);
        /// <summary>
        /// Calls only listeners added with AddListener, while Unity's UnityEvent also calls the
        /// persistent listeners set in the Inspector.
        /// </summary>
        public void Invoke() { foreach (var c in _calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _calls = new();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);
        public void Invoke(T0 a0) { foreach (var c in _calls.ToArray()) c(a0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2>
    {
        readonly List<UnityAction<T0, T1, T2>> _calls = new();
        public void AddListener(UnityAction<T0, T1, T2> call) => _calls.Add(call);
        public void Invoke(T0 a0, T1 a1, T2 a2) { foreach (var c in _calls.ToArray()) c(a0, a1, a2); }
    }
}
