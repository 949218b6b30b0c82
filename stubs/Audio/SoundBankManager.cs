// Stand-in for the sound engine's bank loader: keeps the banks loaded from asset bundles, plays nothing.
using System.Collections.Generic;
using UnityEngine;

namespace LanroNix.Audio
{
    public class SoundBankManager
    {
        internal static readonly SoundBankManager Instance = new SoundBankManager();

        public readonly HashSet<TextAsset> LoadedBanks = new HashSet<TextAsset>();

        public void LoadSoundBankFromAssetBundle(TextAsset bank)
        {
            LoadedBanks.Add(bank);
        }

        public void UnloadSoundBankFromAssetBundle(TextAsset bank)
        {
            LoadedBanks.Remove(bank);
        }
    }
}
