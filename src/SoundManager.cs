/*
 * Plays named audio clips from a serialized list, gated by an on switch and a per-clip wait flag.
 * One-shots play the list entry itself at this object's position and block repeats for one frame
 * or for that clip's inteval. Looping playback works on a fresh copy of the list entry, which adds
 * its own AudioSource to the head attach point until Stop destroys it.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


namespace FaceGym
{
    public class SoundManager : MonoBehaviour
    {
        [SerializeField] bool isOn;
        [SerializeField] private List<anipalAudioClip> _AudioClips = null;

        public void PlayOneShot(string name, float vol = 1)
        {
            // Lookup takes the first entry whose name matches; later duplicates are never used.
            var anp = _AudioClips.FirstOrDefault(x => x.name == name);
            if (anp == null)
            {
                Debug.Log("[FaceGym] Audio source " + name + " not found.");
                return;
            }

            // The wait flag lives on the shared list entry, so rapid one-shots of the same name
            // are dropped.
            if (isOn & !anp.isWaitingInteval)
            {
                anp.PlayOneShot(vol);
            }
        }

        public anipalAudioClip Play(string name, float vol = 1)
        {
            // Copying gives each call its own AudioSource and wait flag, independent of the list
            // entry.
            var anp = new anipalAudioClip(_AudioClips.FirstOrDefault(x => x.name == name));
            Play(anp, vol);
            return anp;
        }

        public anipalAudioClip Play(anipalAudioClip ac, float vol = 1)
        {
            if (isOn & !ac.isWaitingInteval)
            {
                ac.Play(vol);
            }

            return ac;
        }

    }

    [System.Serializable]
    public class anipalAudioClip
    {
        /// <summary>
        /// The copy constructor takes name, clip and inteval only; the source and wait flag start
        /// empty.
        /// </summary>
        public string name;
        public AudioClip clip;
        public float inteval = 0;

        private AudioSource audioSource;
        public anipalAudioClip(anipalAudioClip clipToCopyFrom)
        {
            this.name = clipToCopyFrom.name;
            this.clip = clipToCopyFrom.clip;
            this.inteval = clipToCopyFrom.inteval;
        }
        public bool isWaitingInteval { get; private set; }

        PropertyManager pm { get { return PropertyManager.instance; } }

        public void Play(float vol = 1)
        {
            // The flag stays set until Stop, so the manager will not replay this instance
            // meanwhile.
            isWaitingInteval = true;
            // The looping source is created once and reused on later Play calls until Stop
            // destroys it.
            if (!audioSource)
            {
                //add an audio source
                audioSource = pm.AttachPoint_Head.AddComponent<AudioSource>();

                // Add AudioClip
                audioSource.loop = true;
                audioSource.clip = clip;
            }

            audioSource.volume = vol;
            audioSource.Play();
        }

        public bool isPlaying()
        {
            if (!audioSource) return false;
            return audioSource.isPlaying;
        }

        public void Pause()
        {
            if (audioSource != null)
            {
                audioSource.Pause();
            }
        }
        public void UnPause()
        {
            if (audioSource != null)
            {
                audioSource.UnPause();
            }
        }

        public void Stop()
        {
            if (audioSource)
            {
                audioSource.Stop();
                // Each Play by name adds a source to the head; its callers stop a copy when done with it.
                GameObject.Destroy(audioSource);
                isWaitingInteval = false;
            }
        }

        public void PlayOneShot(float vol = 1)
        {
            if (clip == null) return;
            isWaitingInteval = true;
            AudioSource.PlayClipAtPoint(clip, pm.soundManager.transform.position, vol);
            // Example: an inteval of 0.5 blocks the same clip's one-shots for 0.5 s; 0 blocks them
            // for one frame's delta time.
            if (inteval == 0) pm.soundManager.Delay(() => { isWaitingInteval = false; }, Time.deltaTime);
            else
                pm.soundManager.Delay(() => { isWaitingInteval = false; }, inteval);
        }
    }
}
