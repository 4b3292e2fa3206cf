// Stand-in for DeAudio (DG.DeAudio.DeAudioManager): audio groups with volumes and fades, and the sources
// playing in them. No sound device: sources only keep time (advanced on Engine.AfterUpdate) and stop at
// their clip's end unless they loop; HostDescribe lists what plays for the host's screen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.DeAudio
{
    public static class DeAudioManager
    {
        sealed class Source
        {
            public DeAudioGroupId group;
            public AudioClip clip;
            public float volume, pitch, time;
            public bool loop, paused;
        }

        sealed class Group
        {
            public float volume = 1, fadeFrom, fadeTo, fadeDuration, fadeTime;
            public bool fading;
            public FadeBehaviour? onFadeEnd;
        }

        static readonly Dictionary<DeAudioGroupId, Group> groups = new Dictionary<DeAudioGroupId, Group>();
        static readonly List<Source> sources = new List<Source>();

        static DeAudioManager() { Engine.AfterUpdate += Update; }

        static Group Get(DeAudioGroupId id)
        {
            if (!groups.TryGetValue(id, out Group g)) groups[id] = g = new Group();
            return g;
        }

        // The real library loads its manager prefab by name; here every group simply starts at volume 1.
        public static void Init(string libraryName)
        {
            foreach (DeAudioGroupId id in Enum.GetValues(typeof(DeAudioGroupId))) Get(id);
        }

        public static void Play(DeAudioClipData data) => Play(data, data.volume, data.pitch);

        public static void Play(DeAudioClipData data, float volume, float pitch)
        {
            if (data.clip == null) return;
            sources.Add(new Source { group = data.groupId, clip = data.clip, volume = volume, pitch = pitch, loop = data.loop });
        }

        public static void Stop() => sources.Clear();

        // A stopped source leaves its group: Resume only plays paused ones again.
        public static void Stop(DeAudioGroupId group) => sources.RemoveAll(s => s.group == group);

        // Resumes the group's paused sources; a volume of 0 or more also becomes the group's volume.
        public static void Resume(DeAudioGroupId group, float volume)
        {
            if (volume >= 0) SetVolume(group, volume);
            foreach (Source s in sources) if (s.group == group) s.paused = false;
        }

        public static void SetVolume(DeAudioGroupId group, float volume)
        {
            Get(group).volume = volume; // a running fade goes on
        }

        public static void FadeTo(DeAudioGroupId group, float to, float duration) => Fade(group, to, duration, null);

        public static void FadeOut(DeAudioGroupId group, float duration, bool ignoreTimeScale, FadeBehaviour onComplete) =>
            Fade(group, 0, duration, onComplete);

        static void Fade(DeAudioGroupId group, float to, float duration, FadeBehaviour? onEnd)
        {
            Group g = Get(group);
            g.fadeFrom = g.volume;
            g.fadeTo = to;
            g.fadeDuration = duration;
            g.fadeTime = 0;
            g.onFadeEnd = onEnd;
            g.fading = true;
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var pair in groups)
            {
                Group g = pair.Value;
                if (!g.fading) continue;
                g.fadeTime += dt;
                float k = g.fadeDuration > 0 ? Math.Min(1, g.fadeTime / g.fadeDuration) : 1;
                g.volume = g.fadeFrom + (g.fadeTo - g.fadeFrom) * k;
                if (k < 1) continue;
                g.fading = false;
                if (g.onFadeEnd == FadeBehaviour.Stop) Stop(pair.Key);
                else if (g.onFadeEnd == FadeBehaviour.Pause)
                    foreach (Source s in sources) if (s.group == pair.Key) s.paused = true;
            }
            foreach (Source s in sources)
                if (!s.paused) s.time += dt * (s.pitch > 0 ? s.pitch : 1);
            sources.RemoveAll(s => !s.loop && s.time >= s.clip.length);
        }

        // One line a playing source: "group clip volume [loop]", volume being source volume x group volume.
        public static List<string> HostDescribe() =>
            sources.Where(s => !s.paused)
                .Select(s => $"{s.group} {s.clip.name} {s.volume * Get(s.group).volume:0.##}" + (s.loop ? " loop" : ""))
                .ToList();
    }
}
