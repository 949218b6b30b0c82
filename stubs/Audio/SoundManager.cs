// Stand-in for the sound engine behind App.SoundManager: plays nothing, keeps the last event posted.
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
    }
}
