/*
 * Stand-in for the Unity engine's cameras, renderers, materials, textures, text, animation and audio:
 * plain state, no drawing and no sound output. Sounds played are logged.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds camera, renderer, material, animation and audio state as plain fields, computing only
    /// camera projections and a visibility test from them.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        public bool orthographic;
        public RenderTexture targetTexture;

        /// <summary>The enabled camera tagged MainCamera with the highest depth (an overlay's camera wins).</summary>
        public static Camera main
        {
            get
            {
                // Unity returns the first enabled camera tagged MainCamera that it finds rather
                // than sorting by depth.
                return Engine.All().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>())
                    .Where(c => c != null && c.enabled).OrderByDescending(c => c.depth).FirstOrDefault();
            }
        }

        float Aspect { get { return (float)Screen.width / Screen.height; } }
        float TanHalf { get { return (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            if (orthographic)
                return new Ray(transform.position + transform.rotation * new Vector3(nx * orthographicSize * Aspect, ny * orthographicSize, 0), transform.forward);
            return new Ray(transform.position, transform.rotation * new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float sx = orthographic ? l.x / (orthographicSize * Aspect) : l.x / (l.z * TanHalf * Aspect);
            float sy = orthographic ? l.y / orthographicSize : l.y / (l.z * TanHalf);
            return new Vector3((sx + 1) / 2 * Screen.width, (sy + 1) / 2 * Screen.height, l.z);
        }

        /// <summary>
        /// Draws nothing, unlike Unity's Camera.Render.
        /// </summary>
        public void Render() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        /// <summary>
        /// Allocates nothing and always reports success.
        /// </summary>
        public bool Create() { return true; }
    }

    public class Shader : Object
    {
        public static void WarmupAllShaders() { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>(), m_scales = new Dictionary<string, Vector2>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name; mainTexture = source.mainTexture; color = source.color;
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
            m_scales = new Dictionary<string, Vector2>(source.m_scales);
        }
        public void SetTextureOffset(string property, Vector2 offset) { m_offsets[property] = offset; }
        public void SetTextureScale(string property, Vector2 scale) { m_scales[property] = scale; }
        public Vector2 GetTextureOffset(string property) { Vector2 v; return m_offsets.TryGetValue(property, out v) ? v : Vector2.zero; }
        public Vector2 GetTextureScale(string property) { Vector2 v; return m_scales.TryGetValue(property, out v) ? v : new Vector2(1, 1); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool m_ownMaterial;

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); m_ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; m_ownMaterial = true; }
        }

        /// <summary>Shown, and in front of an enabled camera within its view.</summary>
        public bool isVisible
        {
            get
            {
                // Worked out on each read from collider corners with a half-screen margin, whereas
                // Unity reports whether any camera rendered the object.
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Collider box = GetComponent<Collider>();
                Vector3[] points = box != null ? box.Corners() : new[] { transform.position };
                foreach (Camera cam in Engine.All().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled))
                    foreach (Vector3 p in points)
                    {
                        Vector3 s = cam.WorldToScreenPoint(p);
                        if (s.z > 0 && s.z < cam.farClipPlane && s.x > -Screen.width / 2 && s.x < Screen.width * 1.5f && s.y > -Screen.height / 2 && s.y < Screen.height * 1.5f)
                            return true;
                    }
                return false;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        public bool IsName(string name) { return m_name == name; }
    }

    /// <summary>Plays the state that the scene maps each RunningState value to, as the animator asset would.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool applyRootMotion;
        public string defaultState = "Base Layer.Idle";
        public Dictionary<int, string> states = new Dictionary<int, string>();
        readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();

        public void SetInteger(string name, int value) { m_ints[name] = value; }
        public int GetInteger(string name) { int v; return m_ints.TryGetValue(name, out v) ? v : 0; }
        /// <summary>
        /// The layer is ignored, and IsName needs the full stored name, where Unity also accepts
        /// the short state name.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            string s;
            return new AnimatorStateInfo { m_name = states.TryGetValue(GetInteger("RunningState"), out s) ? s : defaultState };
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying;
        public bool Play() { isPlaying = true; Engine.Log("Animation: " + name); return true; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;
        /// <summary>
        /// isPlaying stays true until Stop, while Unity clears it when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; Engine.Log("Music: play " + (clip == null ? name : clip.name)); }
        public void Stop() { if (isPlaying) Engine.Log("Music: stop " + (clip == null ? name : clip.name)); isPlaying = false; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Engine.Log("Sound: " + (clip == null ? "(none)" : clip.name)); }
    }
}
