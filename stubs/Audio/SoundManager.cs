// Stand-in for the sound engine behind App.SoundManager: plays nothing, keeps the last event posted and the last aux bus.
using UnityEngine;

namespace LanroNix.Audio
{
    public class SoundManager
    {
        public string LastSoundEvent { get; private set; }

        public GameObject LastEmitter { get; private set; }

        public void PlaySoundEvent(string eventName, GameObject emitter = null)
        {
            LastSoundEvent = eventName;
            LastEmitter = emitter;
        }

        public uint LastAuxBus { get; private set; }

        public void SetGameParameter(AudioRTPC rtpc, float value, GameObject emitter)
        {
        }

        public void SendCharmToAux(uint auxBusId, bool active, GameObject emitter)
        {
            LastAuxBus = auxBusId;
        }

        public static SoundBankManager GetSoundBankManager()
        {
            return SoundBankManager.Instance;
        }
    }
}
