/*
 * Maps sound names to clips, volumes and pitches kept in four lists. A name's index in
 * AudioClipNames selects the entry in each of the other lists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{
    public class SoundsLibrary : ScriptableObject
    {
        public List<AudioClip> AudioClips;
        public List<string> AudioClipNames;
        public List<float> Pitches;
        public List<float> Volumes;

        public AudioClip GetAudioClip(string name)
        {
            // An unknown name returns null here and 0 from the volume and pitch lookups. With
            // duplicate names, the first match wins.
            return AudioClipNames.Contains(name) ? AudioClips.ElementAt(AudioClipNames.IndexOf(name)) : null;
        }

        public float GetVolume(string name)
        {
            return AudioClipNames.Contains(name) ? Volumes.ElementAt(AudioClipNames.IndexOf(name)) : 0f;
        }

        public float GetPitch(string name)
        {
            return AudioClipNames.Contains(name) ? Pitches.ElementAt(AudioClipNames.IndexOf(name)) : 0f;
        }
    }
}
