/*
 * Each OnEnable starts a coroutine that waits a second, then raises OnHeartbeatPerSecond, looping;
 * deactivating the GameObject stops it, and re-enabling starts a new one.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Bejeweled
{
    /// <summary>
    /// Raises OnHeartbeatPerSecond once per second while its object is active.
    /// </summary>
    public class Heartbeat : MonoBehaviour
    {
        public event Action OnHeartbeatPerSecond;

        void OnEnable()
        {
            StartCoroutine(Beat());
        }

        private IEnumerator Beat()
        {
            while (true)
            {
                // The wait comes first, so the first beat fires one second after enabling.
                yield return new WaitForSeconds(1f);
                if (OnHeartbeatPerSecond != null)
                {
                    OnHeartbeatPerSecond();
                }
            }
        }
    }
}
