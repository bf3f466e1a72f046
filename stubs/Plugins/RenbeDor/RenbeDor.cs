// Stand-in for the RenbeDor Facebook wrapper: no Facebook service is reached; the calls are logged.
using UnityEngine;

namespace RenbeDor
{
    public class RenbeDorMain
    {
        static RenbeDorMain instance;

        public static RenbeDorMain Instance
        {
            get
            {
                if (instance == null) instance = new RenbeDorMain();
                return instance;
            }
        }

        public void Init()
        {
            Debug.Log("RenbeDor: Init");
        }
    }

    public class RenbeDorFB
    {
        static RenbeDorFB instance;

        public static RenbeDorFB Instance
        {
            get
            {
                if (instance == null) instance = new RenbeDorFB();
                return instance;
            }
        }

        public void InviteFB()
        {
            Debug.Log("RenbeDor: InviteFB");
        }

        public void PostFeed(string message, string name, string description, string link, string picture)
        {
            Debug.Log("RenbeDor: PostFeed " + name + ": " + message + " (" + description + ", " + link + ", " + picture + ")");
        }
    }

    public static class BF
    {
        public static void InviteFB()
        {
            RenbeDorFB.Instance.InviteFB();
        }
    }
}
