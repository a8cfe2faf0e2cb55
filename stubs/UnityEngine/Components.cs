// Stand-in for the Unity engine's camera, light, particle, renderer and audio components: plain
// state only. Nothing is drawn and no sound is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // This ignores whether the camera is enabled, where Unity's Camera.main takes the
                // first enabled camera tagged MainCamera.
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                    if (go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
                return null;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10f;
        public int particleCount;
        private bool _playing;

        public bool isStopped { get { return !_playing; } }
        public void Play() { _playing = true; }
        /// <summary>
        /// Particles never die here, so particleCount only grows, unlike Unity's.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        private Material() { }

        public Material(Material source)
        {
            if (source != null) _colors = new Dictionary<string, Color>(source._colors);
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return _colors.TryGetValue(propertyName, out c) ? c : new Color(0, 0, 0, 0);
        }

        public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private bool _ownMaterial;

        // Each renderer gets its own copy of its material on first use, as in Unity.
        public Material material
        {
            get
            {
                if (!_ownMaterial) { sharedMaterial = new Material(sharedMaterial); _ownMaterial = true; }
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    // A blank placeholder clip lasts one second.
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop;
        private float _startTime = -1f;

        public bool isPlaying
        {
            get { return _startTime >= 0 && clip != null && (loop || Engine.realTime - _startTime < clip.length / pitch); }
        }

        public void Play() { _startTime = Engine.realTime; }
    }
}
