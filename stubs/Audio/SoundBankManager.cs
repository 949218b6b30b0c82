// Stand-in for the sound engine's bank loader: accepts the banks loaded from asset bundles, plays nothing.
using UnityEngine;

namespace LanroNix.Audio
{
    public class SoundBankManager
    {
        internal static readonly SoundBankManager Instance = new SoundBankManager();

        public void LoadSoundBankFromAssetBundle(TextAsset bank)
        {
        }

        public void UnloadSoundBankFromAssetBundle(TextAsset bank)
        {
        }
    }
}
