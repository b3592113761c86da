// Stand-in for the Unity engine (audio: AudioClip, AudioSource), not the engine itself: written for this
// project. No sound is played; playback is plain state, and one-shots are recorded in PlayedClips.
using System.Collections.Generic;

namespace UnityEngine;

public sealed class AudioClip : Object
{
    // Stand-in only: Unity clips come from assets.
    public AudioClip(string name) => this.name = name;
}

public class AudioSource : Behaviour
{
    // Stand-in only: every clip passed to PlayClipAtPoint, in order; cleared by EngineLoop.Unload.
    public static readonly List<AudioClip> PlayedClips = new List<AudioClip>();

    public AudioClip clip;
    public bool loop;
    public float volume = 1f;
    [System.NonSerialized] private bool playing, paused;

    public bool isPlaying => playing;

    public void Play() => (playing, paused) = (true, false);
    public void Pause() => (playing, paused) = (false, playing || paused);
    public void UnPause() => (playing, paused) = (playing || paused, false);
    public void Stop() => (playing, paused) = (false, false);
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) => PlayedClips.Add(clip);
}
