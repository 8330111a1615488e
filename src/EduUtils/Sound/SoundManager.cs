/*
 * Builds one manager object on first use. addSound ties each SoundClip to it, and each play adds a
 * fresh AudioSource component there, so sources pile up until CleanUp drops the finished ones or
 * StopAll stops and drops them all. reset destroys the object and clears the reference, so the
 * next getInstance builds a new one.
 */
using System.Collections;
using UnityEngine;

namespace EduUtils.Sound
{
    /// <summary>
    /// Plays the scene's sounds through AudioSources on its own object; reset drops the previous
    /// scene's sounds.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager instance;

        public static SoundManager getInstance()
        {
            if (instance == null)
                instance = new GameObject("SoundManager").AddComponent<SoundManager>();
            return instance;
        }

        public static void reset()
        {
            if (instance != null)
            {
                instance.StopAll();
                Destroy(instance.gameObject);
            }
            instance = null;
        }

        public SoundClip addSound(AudioClip clip, string group = "SFX")
        {
            return new SoundClip(clip, group, this);
        }

        /// <summary>
        /// Only waits when run as a coroutine with StartCoroutine; the delay counts scaled game
        /// seconds.
        /// </summary>
        public IEnumerator PlayWithDelay(SoundClip clip, float delay)
        {
            yield return new WaitForSeconds(delay);
            clip.Play();
        }

        /// <summary>
        /// Removes the playing instances that have finished.
        /// </summary>
        public void CleanUp()
        {
            foreach (AudioSource source in GetComponents<AudioSource>())
            {
                if (!source.isPlaying)
                    Destroy(source);
            }
        }

        public void StopAll()
        {
            foreach (AudioSource source in GetComponents<AudioSource>())
            {
                source.Stop();
                Destroy(source);
            }
        }

        internal void Play(SoundClip sound)
        {
            // A new source on every call lets repeats of one clip overlap instead of restarting
            // it.
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = sound.clip;
            source.Play();
        }
    }
}
