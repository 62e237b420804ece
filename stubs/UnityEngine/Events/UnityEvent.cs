// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): runtime listeners only, no
// persistent (editor-wired) calls; runtime listeners are not serialized, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> calls;

        protected void AddCall(Delegate call)
        {
            if (calls == null)
            {
                calls = new List<Delegate>();
            }
            calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (calls != null)
            {
                calls.RemoveAll(c => c.Equals(call));
            }
        }

        // A snapshot, so listeners added or removed during an Invoke take effect on the next one.
        protected Delegate[] GetCalls()
        {
            return calls == null ? Array.Empty<Delegate>() : calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            if (calls != null)
            {
                calls.Clear();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        /// <summary>
        /// Every listener is called here, even one whose target is a destroyed Unity object. Unity
        /// skips those.
        /// </summary>
        public void Invoke()
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
