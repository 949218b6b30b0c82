/*
 * Holds the text, icon and grid references of a celebration prefab.
 */
using UnityEngine;

namespace Bejeweled.Proto.Constellations
{
    public class CelebrationPrefab : MonoBehaviour
    {
        public GameObject CelebrationText;
        public GameObject CelebrationIcon;
        public UIGrid Grid;
    }
}
