// Stand-in for Unity's AnimationCurve and Keyframe: keys sorted by time, cubic Hermite between keys, clamped outside.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        List<Keyframe> list = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // A copy; changing it needs the setter or MoveKey, as in Unity.
        public Keyframe[] keys
        {
            get { return list.ToArray(); }
            set
            {
                list.Clear();
                if (value != null)
                {
                    list.AddRange(value);
                }
                list.Sort((p, q) => p.time.CompareTo(q.time));
            }
        }

        // Replaces the key at index and returns its index after re-sorting.
        public int MoveKey(int index, Keyframe key)
        {
            // Unity keeps the old key's time when another key already sits at key.time; this stub
            // lets two keys share a time.
            list.RemoveAt(index);
            list.Add(key);
            list.Sort((p, q) => p.time.CompareTo(q.time));
            return list.IndexOf(key);
        }

        public float Evaluate(float time)
        {
            if (list.Count == 0)
            {
                return 0f;
            }
            if (time <= list[0].time)
            {
                return list[0].value;
            }
            Keyframe last = list[list.Count - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (list[i].time < time)
            {
                i++;
            }
            Keyframe k0 = list[i - 1];
            Keyframe k1 = list[i];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
