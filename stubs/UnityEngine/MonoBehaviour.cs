// Stand-in for Unity's MonoBehaviour: scripts whose messages the frame loop sends, with coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Routes coroutine and Invoke calls to this stub's Coroutines and Runtime schedulers.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal Messages m_Messages;
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            Runtime.ScheduleInvoke(this, methodName, time);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
