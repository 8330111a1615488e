using UnityEngine;

namespace EduUtils.Sound
{
    /// <summary>
    /// A sound registered with the SoundManager; each Play starts a new, overlapping instance.
    /// </summary>
    public class SoundClip
    {
        public readonly AudioClip clip;
        public readonly string group;

        private readonly SoundManager manager;

        public SoundClip(AudioClip clip, string group, SoundManager manager)
        {
            this.clip = clip;
            this.group = group;
            this.manager = manager;
        }

        public void Play()
        {
            if (manager != null)
                manager.Play(this);
        }
    }
}
