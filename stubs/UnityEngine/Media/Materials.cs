// Stand-in for Unity's UnityEngine.Shader, Material, Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer and ParticleSystem (engine not rebuilt; see README "Stand-ins").
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        /// <summary>There are no shader files; every name gives one shader object of that name.</summary>
        public static Shader Find(string name)
        {
            // Unity returns null for a name with no shader behind it; here even an unknown name
            // yields a shader.
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>A shader and its property values.</summary>
    public class Material : Object
    {
        public Shader shader;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
            colors["_Color"] = Color.white;
        }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }
        internal override Object CloneAsset() => new Material(this);

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.black;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
    }

    public class Renderer : Component
    {
        // Which renderer made each material instance: `materials` gives a renderer its own copies once.
        static readonly ConditionalWeakTable<Material, Renderer> instanceOwner = new ConditionalWeakTable<Material, Renderer>();

        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }

        /// <summary>This renderer's own copies of its materials (made on first use, as in Unity).</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < sharedMaterials.Length; i++)
                {
                    var m = sharedMaterials[i];
                    if (m == null || (instanceOwner.TryGetValue(m, out var owner) && owner == this)) continue;
                    var copy = new Material(m) { name = m.name + " (Instance)" };
                    instanceOwner.Add(copy, this);
                    sharedMaterials[i] = copy;
                }
                return (Material[])sharedMaterials.Clone();
            }
            set => sharedMaterials = (Material[])value.Clone();
        }
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public float startWidth = 1f;
        /// <summary>
        /// Empty because no trail points are kept; Unity's Clear removes all points of the trail.
        /// </summary>
        public void Clear() { }
    }

    /// <summary>Plays for duration seconds (or until stopped when looping); nothing is drawn.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        bool playing;
        float startTime;

        public bool isPlaying => playing && (loop || Time.time - startTime < duration);

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in Systems(withChildren)) { p.playing = true; p.startTime = Time.time; }
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            foreach (var p in Systems(withChildren)) p.playing = false;
        }
        /// <summary>
        /// Empty because no particles are simulated; Unity's Clear removes the live particles.
        /// </summary>
        public void Clear(bool withChildren = true) { }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
