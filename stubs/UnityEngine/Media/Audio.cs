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
    public struct ConstraintSource
    {
        public Transform sourceTransform;
        public float weight;
    }

    /// <summary>While active, puts its object at the weighted mean of its sources plus translationOffset after LateUpdate.</summary>
    public class PositionConstraint : Behaviour
    {
        static PositionConstraint() { Engine.LateUpdated += () => { foreach (var c in FindObjectsOfType<PositionConstraint>()) c.Apply(); }; }

        public bool constraintActive;
        public float weight = 1f;
        public bool locked;
        public Vector3 translationOffset;
        readonly List<ConstraintSource> sources = new List<ConstraintSource>();


        void Apply()
        {
            if (!constraintActive || !enabled) return;
            Vector3 sum = Vector3.zero;
            float total = 0f;
            foreach (var s in sources)
            {
                if (s.sourceTransform == null) continue;
                sum += s.sourceTransform.position * s.weight;
                total += s.weight;
            }
            if (total <= 0f) return;
            transform.position = Vector3.Lerp(transform.position, sum / total + translationOffset, weight);
        }
    }
}
