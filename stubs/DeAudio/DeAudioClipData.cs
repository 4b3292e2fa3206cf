// Stand-in for DeAudio (DG.DeAudio.DeAudioClipData, DeAudioGroupId, FadeBehaviour): a clip with its group
// and play settings, as set in the inspector.
using System;
using UnityEngine;

namespace DG.DeAudio
{
    public enum DeAudioGroupId { FX, Music, Ambient }

    // What a fade out does to the group's sources once the volume reaches 0.
    public enum FadeBehaviour { Stop, Pause }

    [Serializable]
    public class DeAudioClipData
    {
        public DeAudioGroupId groupId;
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;

        public DeAudioClipData(DeAudioGroupId groupId, bool loop)
        {
            this.groupId = groupId;
            this.loop = loop;
        }
    }
}
