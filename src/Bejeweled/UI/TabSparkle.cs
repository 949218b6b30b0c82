/*
 * Shows one reusable sparkle object under either an "open" or a "back" anchor and hides it a set
 * time after End is called. Begin creates the instance from the prefab on first use, cancels any
 * pending hide and reparents it. End starts a coroutine that deactivates the instance after
 * sparkleLifetimeSeconds. Enabling or disabling the component destroys the instance, so the next
 * Begin builds a fresh one.
 */
using System.Collections;
using UnityEngine;

namespace Bejeweled.Ui
{
    public class TabSparkle : MonoBehaviour
    {
        public GameObject sparklePrefab;
        public Transform sparklePositionBack;
        public Transform sparklePositionOpen;
        public float sparkleLifetimeSeconds;

        private GameObject sparkleObject;

        void OnEnable()
        {
            if (sparkleObject != null)
            {
                Destroy(sparkleObject);
                sparkleObject = null;
            }
        }

        void OnDisable()
        {
            if (sparkleObject != null)
            {
                Destroy(sparkleObject);
                sparkleObject = null;
            }
        }

        public void Begin(bool opening)
        {
            // The prefab is instantiated only when no instance exists, so repeated Begin calls
            // reuse the same object.
            if (sparkleObject == null && sparklePrefab != null)
            {
                this.sparkleObject = Instantiate(sparklePrefab);
            }

            // Cancels a hide queued by an earlier End, so a quick End followed by Begin keeps the
            // sparkle visible.
            StopAllCoroutines();

            if (sparkleObject != null)
            {
                // With worldPositionStays false, the sparkle takes its local placement under the
                // chosen anchor instead of keeping its old world position.
                sparkleObject.transform.SetParent(opening ? sparklePositionOpen : sparklePositionBack, false);
                sparkleObject.SetActive(true);
            }
        }

        public void End()
        {
            if (sparkleObject != null)
            {
                StartCoroutine(EndSparkleCoroutine());
            }
        }

        private IEnumerator EndSparkleCoroutine()
        {
            yield return new WaitForSeconds(sparkleLifetimeSeconds);
            // The instance is only deactivated, not destroyed, so the next Begin reactivates the
            // same object.
            sparkleObject.SetActive(false);
        }
    }
}
