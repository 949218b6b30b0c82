using UnityEngine;

namespace LanroNix.Audio
{
    /// <summary>
    /// Put on a prefab whose sounds come from its own sound bank; audioAsset may be null.
    /// </summary>
    public class AudioAssetReference : MonoBehaviour
    {
        public TextAsset audioAsset;
    }
}
