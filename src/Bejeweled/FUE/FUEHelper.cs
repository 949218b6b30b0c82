using System;
using UnityEngine;

namespace Bejeweled.FUE
{
    /// <summary>
    /// The HUD's tutorial highlights on the live hub's tabs, one per page.
    /// </summary>
    [Serializable]
    public class FUEHelper
    {
        [SerializeField] private GameObject[] liveHubHighlights = new GameObject[0];

        /// <summary>Hides the tab highlight of the page once the player has opened it.</summary>
        public void DeactivateLiveHub(int pageIndex)
        {
            if (pageIndex < liveHubHighlights.Length && liveHubHighlights[pageIndex] != null)
            {
                liveHubHighlights[pageIndex].SetActive(false);
            }
        }
    }
}
