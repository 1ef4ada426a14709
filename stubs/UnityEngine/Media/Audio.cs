// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and Animator: playing state only, no sound (engine not rebuilt; see README "Stand-ins").
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>Playing from Play until Stop, or until the clip's length passed when not looping.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        bool playing;
        float startTime;

        public bool isPlaying => playing && clip != null && (loop || Time.time - startTime < clip.length);
        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void Play(string stateName) { }
    }
}

namespace UnityEngine.Animations
{
    /// <summary>On and off only: the sources it would follow are set in a scene's editor, which the start has none of.</summary>
    public class PositionConstraint : Behaviour
    {
        public bool constraintActive;
    }
}
