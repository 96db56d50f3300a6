// Stand-in for the Unity engine's rendering, camera, audio, animation and particles: data only, nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        static Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static Dictionary<int, string> names = new Dictionary<int, string>();
        public static int PropertyToID(string n)
        {
            if (!ids.TryGetValue(n, out var id)) { id = ids.Count + 1; ids[n] = id; names[id] = n; }
            return id;
        }
        /// <summary>
        /// Any name gives a new shader, unlike Unity, which returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string n) => new Shader { name = n };
    }

    public class Texture : Object { public int width = 1, height = 1; }
    public class Texture2D : Texture
    {
        public Texture2D(int w, int h) { width = w; height = h; }
    }
    public class Sprite : Object { public Texture2D texture; }
    public class Mesh : Object { }
    public class AudioClip : Object { public float length = 1f; }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader s) { shader = s; name = s?.name; }
        public Material(Material m) { name = m.name; shader = m.shader; props = new Dictionary<string, object>(m.props); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => props.TryGetValue("_MainTex_ST", out var v) ? (Vector2)v : Vector2.zero; set => props["_MainTex_ST"] = value; }
        public void SetColor(string n, Color c) => props[n] = c;
        public void SetColor(int id, Color c) => props[Shader.names[id]] = c;
        public Color GetColor(string n) => props.TryGetValue(n, out var v) ? (Color)v : Color.white;
        public Color GetColor(int id) => GetColor(Shader.names[id]);
        public void SetFloat(string n, float f) => props[n] = f;
        public void SetFloat(int id, float f) => props[Shader.names[id]] = f;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) ? (float)v : 0f;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? (Texture)v : null;
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool enabledField = true;
        [SerializeField] internal Material sharedMat;
        bool ownMat;
        public bool enabled { get => enabledField; set => enabledField = value; }
        public Rendering.ShadowCastingMode shadowCastingMode;
        public Material sharedMaterial { get => sharedMat; set { sharedMat = value; ownMat = false; } }
        public Material material
        {
            get
            {
                if (!ownMat) { sharedMat = sharedMat != null ? new Material(sharedMat) : new Material((Shader)null); ownMat = true; }
                return sharedMat;
            }
            set { sharedMat = value; ownMat = false; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class ParticleSystemRenderer : Renderer { }
    public class TrailRenderer : Renderer
    {
        public float time = 1f;
        public void Clear() { }
    }
    public class LineRenderer : Renderer
    {
        public List<Vector3> points = new List<Vector3>();
        public int positionCount { get => points.Count; set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); } }
        public void SetPosition(int i, Vector3 p) => points[i] = p;
        public Vector3 GetPosition(int i) => points[i];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        public string state;
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// Play ignores the layer and start time and only records the state name.
        /// </summary>
        public void Play(string s) => state = s;
        public void Play(string s, int layer) => state = s;
        public void Play(string s, int layer, float t) => state = s;
        /// <summary>
        /// Fade time, layer and offset are ignored and the state switches at once, unlike Unity,
        /// which blends into it over the given time.
        /// </summary>
        public void CrossFade(string s, float t) => state = s;
        public void CrossFade(string s, float t, int layer) => state = s;
        public void CrossFade(string s, float t, int layer, float offset) => state = s;
        public void SetFloat(string n, float v) => floats[n] = v;
        public float GetFloat(string n) => floats.TryGetValue(n, out var v) ? v : 0f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;
        /// <summary>
        /// isPlaying stays true until Stop, even past the clip's length, while in Unity it turns
        /// false when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot;
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip c) => lastOneShot = c;
        /// <summary>
        /// The volume scale is ignored and nothing plays; only the clip is recorded.
        /// </summary>
        public void PlayOneShot(AudioClip c, float v) => lastOneShot = c;
    }

    public static class RenderSettings { public static Color fogColor; public static bool fog; }


    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public int cullingMask = -1;
        public static Camera main
        {
            get
            {
                foreach (var g in Engine.AllObjects())
                    if (g.activeInHierarchy && g.tag == "MainCamera") { var c = g.GetComponent<Camera>(); if (c && c.enabled) return c; }
                return null;
            }
        }
        public static Camera[] allCameras
        {
            get
            {
                var l = new List<Camera>();
                foreach (var g in Engine.AllObjects())
                    if (g.activeInHierarchy) { var c = g.GetComponent<Camera>(); if (c && c.enabled) l.Add(c); }
                return l.ToArray();
            }
        }
        float Aspect => (float)Screen.width / Screen.height;
        float TanHalf => Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
            var t = transform;
            var d = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1f);
            return new Ray(t.position, t.rotation * d);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            if (Mathf.Abs(l.z) < 1e-6f) l.z = 1e-6f;
            float nx = l.x / (l.z * TanHalf * Aspect), ny = l.y / (l.z * TanHalf);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, l.z);
        }
    }
}
