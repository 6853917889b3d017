// Stand-in for the Unity engine's audio, animation, particles, meshes and renderers: they keep
// the state the scripts set (clip, volume, playing until the clip's length has passed, animator
// values and states, emitted particles, texture offsets) and draw or sound nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; a placeholder clip lasts 1 s.</summary>
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, minDistance = 1;
        public bool loop, playOnAwake = true;
        private bool playing;
        private float startedAt, startOffset, heldTime;

        /// <summary>Audio runs on unscaled time, as the engine's does; a finished clip is back at 0.</summary>
        public float time
        {
            get
            {
                if (!playing) return heldTime;
                float t = Mathf.Max(0, startOffset + Time.unscaledTime - startedAt);
                return !clip ? t : loop ? t % clip.length : t < clip.length ? t : 0;
            }
            set { if (playing) { startOffset = value; startedAt = Time.unscaledTime; } else heldTime = value; }
        }

        public bool isPlaying { get { return playing && clip && (loop || startOffset + Time.unscaledTime - startedAt < clip.length); } }

        /// <summary>Resumes a paused clip; else plays from the start.</summary>
        public void Play() { PlayDelayed(0); }
        public void PlayDelayed(float delay)
        {
            startOffset = playing ? 0 : heldTime;
            heldTime = 0;
            playing = true;
            startedAt = Time.unscaledTime + delay;
        }
        public void Pause() { heldTime = time; playing = false; }
        public void Stop() { playing = false; heldTime = 0; }

        /// <summary>As the engine: a temporary object plays the clip once and goes.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip ? clip.length : 0);
        }
    }

    public class Animator : Behaviour
    {
        public string state;
        public Dictionary<string, float> values = new Dictionary<string, float>();
        public void SetBool(string name, bool value) { values[name] = value ? 1 : 0; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void Play(string stateName) { state = stateName; }
        /// <summary>
        /// The transition duration is ignored and the state changes at once, whereas Unity blends
        /// into the new state over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { state = stateName; }
    }

    public class Animation : Behaviour
    {
        public string clip;
        public void Play(string animation) { clip = animation; }
        public void CrossFade(string animation, float fadeLength) { clip = animation; }
        public void Stop() { clip = null; }
    }

    public class ParticleSystem : Component
    {
        public int emitted;
        /// <summary>
        /// Only adds to a counter. Unity spawns that many particles.
        /// </summary>
        public void Emit(int count) { emitted += count; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public int subMeshCount { get { return 1; } }
        /// <summary>
        /// Ignores the submesh index and returns the whole triangle array, whereas Unity returns
        /// only the triangles of that submesh.
        /// </summary>
        public int[] GetTriangles(int submesh) { return triangles; }
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds();
                Vector3 lo = vertices[0], hi = vertices[0];
                foreach (Vector3 v in vertices)
                {
                    lo = new Vector3(Mathf.Min(lo.x, v.x), Mathf.Min(lo.y, v.y), Mathf.Min(lo.z, v.z));
                    hi = new Vector3(Mathf.Max(hi.x, v.x), Mathf.Max(hi.y, v.y), Mathf.Max(hi.z, v.z));
                }
                return new Bounds((lo + hi) / 2, hi - lo);
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
    }

    public class Renderer : Component
    {
        public bool enabled = true, castShadows = true, receiveShadows = true;
        public Material[] materials = { new Material() };
        /// <summary>
        /// Returns the shared first array entry, whereas Unity's getter gives this renderer its own
        /// copy of the material.
        /// </summary>
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
    }

    public class MeshRenderer : Renderer { }
}
