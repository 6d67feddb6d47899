/*
 * Calls the assigned InterClient's Update once per Unity frame and does nothing while mClient is
 * null.
 */
using UnityEngine;

namespace InterMsg
{
    public class InterClientPump : MonoBehaviour
    {
        [System.NonSerialized]
        public InterClient mClient;

        void Update()
        {
            if (mClient != null)
            {
                mClient.Update();
            }
        }
    }
}
