// Stand-in for the maker's EduUtils library, namespace EduUtils.Sound. There is no audio device:
// a playing sound is tracked in game time and reports SoundComplete when its length has passed.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EduUtils.Sound
{
    public class AudibleSound
    {
        public delegate void SoundCompleteDelegate(AudibleSound sound);
        public event SoundCompleteDelegate SoundComplete;

        protected void RaiseSoundComplete() => SoundComplete?.Invoke(this);
    }

    public class SoundClip : AudibleSound
    {
        internal readonly AudioClip clip;
        internal bool playing;
        internal float startTime;

        internal SoundClip(AudioClip clip) { this.clip = clip; }

        public float Length => clip.length;

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        /// <summary>Ends the sound once its length has passed.</summary>
        internal void Finish()
        {
            if (!playing || Time.time < startTime + Length) return;
            playing = false;
            RaiseSoundComplete();
        }
    }

    public class SoundManager : MonoBehaviour
    {
        static SoundManager instance;
        readonly List<SoundClip> sounds = new List<SoundClip>();

        public static SoundManager getInstance()
        {
            if (instance == null)
            {
                var go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SoundManager>();
            }
            return instance;
        }

        /// <summary>Stops and forgets every sound: the next getInstance() starts anew.</summary>
        public static void reset()
        {
            if (instance == null) return;
            instance.StopAll();
            Destroy(instance.gameObject);
            instance = null;
        }

        public SoundClip addSound(AudioClip clip, string channel = "SFX")
        {
            if (clip == null) return null;
            var sound = new SoundClip(clip);
            sounds.Add(sound);
            return sound;
        }

        public List<SoundClip> addSounds(AudioClip[] clips, string channel)
            => clips.Select(clip => addSound(clip, channel)).ToList();

        public SoundClip Play(SoundClip sound)
        {
            sound.Play();
            return sound;
        }

        public IEnumerator PlayWithDelay(SoundClip sound, float delay)
        {
            yield return new WaitForSeconds(delay);
            sound.Play();
        }

        public bool IsPlaying(SoundClip sound) => sound.playing;

        /// <summary>For the host: whether a sound of this clip is playing.</summary>
        public bool IsPlaying(AudioClip clip) => sounds.Any(s => s.clip == clip && s.playing);

        /// <summary>For the host: whether a sound of a clip with this name (a loaded asset's file name) is playing.</summary>
        public bool IsPlaying(string clipName) => sounds.Any(s => s.clip.name == clipName && s.playing);

        public void StopAll()
        {
            foreach (SoundClip sound in sounds) sound.playing = false;
        }

        /// <summary>Nothing to free here: no audio device holds the sounds.</summary>
        public void CleanUp()
        {
        }

        void Update()
        {
            foreach (SoundClip sound in sounds.ToArray()) sound.Finish();
        }
    }
}
