// Stand-in for Unity's engine (UnityEngine.AudioClip): a sound's name and length; no samples.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // As in Unity, the way to make a clip from code (the host builds the game's clips with it).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }
}
