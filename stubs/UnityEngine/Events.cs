// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Only runtime listeners exist here; Unity also keeps and invokes persistent listeners set up
    /// in the inspector.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so a cloned object starts without them.
        [NonSerialized]
        private List<Delegate> calls;

        protected void AddCall(Delegate call)
        {
            if (call == null)
            {
                return;
            }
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

        public void RemoveAllListeners()
        {
            if (calls != null)
            {
                calls.Clear();
            }
        }

        protected Delegate[] Snapshot()
        {
            return calls == null ? new Delegate[0] : calls.ToArray();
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

        public void Invoke()
        {
            foreach (Delegate call in Snapshot())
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
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
