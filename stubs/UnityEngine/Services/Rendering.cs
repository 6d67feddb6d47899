// Stand-in for Unity's Shader, Material, Mesh, MeshFilter, Renderer, MeshRenderer, TrailRenderer and ParticleSystem: plain state holders, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> sFound = new Dictionary<string, Shader>();

        /// <summary>
        /// The render queue is chosen from the name alone (3000 for transparent or particle names,
        /// 2000 otherwise), whereas Unity reads it from the shader's tags.
        /// </summary>
        private Shader(string name)
        {
            this.name = name;
            renderQueue = name.IndexOf("Transparent", StringComparison.OrdinalIgnoreCase) >= 0 || name.StartsWith("Particles", StringComparison.OrdinalIgnoreCase) ? 3000 : 2000;
        }

        public int renderQueue { get; }
        public bool isSupported => true;

        /// <summary>
        /// Any name, even an unknown one, yields a shader here, unlike Unity, where Find returns
        /// null when no shader has that name.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (sFound)
            {
                if (!sFound.TryGetValue(name, out Shader shader) || shader == null) sFound[name] = shader = new Shader(name);
                return shader;
            }
        }
    }

    public class Material : Object
    {
        private ImmutableDictionary<string, object> mProps = ImmutableDictionary<string, object>.Empty;
        private int mRenderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            name = source.name;
            shader = source.shader;
            mProps = source.mProps;
            mRenderQueue = source.mRenderQueue;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public int renderQueue
        {
            get => mRenderQueue >= 0 ? mRenderQueue : (shader != null ? shader.renderQueue : 2000);
            set => mRenderQueue = value;
        }

        /// <summary>
        /// These three names count as present on every material, whatever the shader, while Unity
        /// answers from the shader's declared properties.
        /// </summary>
        public bool HasProperty(string propertyName) => mProps.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex" || propertyName == "_TintColor";

        public void SetColor(string propertyName, Color color) => Set(propertyName, color);
        /// <summary>
        /// Unset colors fall back to fixed values chosen by name, not to the shader's defaults as
        /// in Unity.
        /// </summary>
        public Color GetColor(string propertyName) => Get(propertyName, propertyName == "_TintColor" ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f));
        public void SetFloat(string propertyName, float value) => Set(propertyName, value);
        public float GetFloat(string propertyName) => Get(propertyName, 0f);
        public void SetInt(string propertyName, int value) => Set(propertyName, (float)value);
        public int GetInt(string propertyName) => (int)GetFloat(propertyName);
        public void SetVector(string propertyName, Vector4 vector) => Set(propertyName, vector);
        public Vector4 GetVector(string propertyName) => Get(propertyName, Vector4.zero);
        public void SetTexture(string propertyName, Texture texture) => Set(propertyName, texture);
        public Texture GetTexture(string propertyName) => Get<Texture>(propertyName, null);
        public void SetTextureOffset(string propertyName, Vector2 offset) => Set(propertyName + "_ST.offset", offset);
        public Vector2 GetTextureOffset(string propertyName) => Get(propertyName + "_ST.offset", Vector2.zero);
        public void SetTextureScale(string propertyName, Vector2 scale) => Set(propertyName + "_ST.scale", scale);
        public Vector2 GetTextureScale(string propertyName) => Get(propertyName + "_ST.scale", Vector2.one);

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat != null) mProps = mat.mProps;
        }

        private void Set(string key, object value) => mProps = mProps.SetItem(key, value);
        private T Get<T>(string key, T fallback) => mProps.TryGetValue(key, out object v) && v is T t ? t : fallback;
    }

    public class Mesh : Object
    {
        private Vector3[] mVertices = new Vector3[0];
        private Vector3[] mNormals = new Vector3[0];
        private Vector2[] mUv = new Vector2[0];
        private Vector2[] mUv2 = new Vector2[0];
        private Color[] mColors = new Color[0];
        private int[] mTriangles = new int[0];

        public Vector3[] vertices { get => (Vector3[])mVertices.Clone(); set => mVertices = Copy(value); }
        public Vector3[] normals { get => (Vector3[])mNormals.Clone(); set => mNormals = Copy(value); }
        public Vector2[] uv { get => (Vector2[])mUv.Clone(); set => mUv = Copy(value); }
        public Vector2[] uv2 { get => (Vector2[])mUv2.Clone(); set => mUv2 = Copy(value); }
        public Color[] colors { get => (Color[])mColors.Clone(); set => mColors = Copy(value); }
        /// <summary>
        /// Unlike Unity, assigning triangles does not recalculate bounds here, and indices are not
        /// checked against the vertex count.
        /// </summary>
        public int[] triangles { get => (int[])mTriangles.Clone(); set => mTriangles = Copy(value); }

        public Color32[] colors32
        {
            get => Array.ConvertAll(mColors, c => (Color32)c);
            set => mColors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c);
        }

        public Bounds bounds { get; set; }
        public int vertexCount => mVertices.Length;

        public void Clear() => Clear(true);

        /// <summary>
        /// keepVertexLayout is ignored, while Unity keeps the vertex attribute layout when it is
        /// true.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            mVertices = new Vector3[0];
            mNormals = new Vector3[0];
            mUv = new Vector2[0];
            mUv2 = new Vector2[0];
            mColors = new Color[0];
            mTriangles = new int[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0)
            {
                bounds = default;
                return;
            }
            Bounds b = new Bounds(mVertices[0], Vector3.zero);
            foreach (Vector3 v in mVertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            Vector3[] normals = new Vector3[mVertices.Length];
            for (int i = 0; i + 2 < mTriangles.Length; i += 3)
            {
                int a = mTriangles[i], b = mTriangles[i + 1], c = mTriangles[i + 2];
                Vector3 n = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
                normals[a] += n;
                normals[b] += n;
                normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
            mNormals = normals;
        }

        /// <summary>
        /// An empty body: Unity's buffer hint has no effect here.
        /// </summary>
        public void MarkDynamic() { }

        private static T[] Copy<T>(T[] source) => source == null ? new T[0] : (T[])source.Clone();
    }

    public class MeshFilter : Component
    {
        private Mesh mMesh;
        private bool mOwned;

        public Mesh sharedMesh
        {
            get => mMesh;
            set { mMesh = value; mOwned = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (mMesh == null) mMesh = new Mesh();
                else if (!mOwned) mMesh = new Mesh { name = mMesh.name + " Instance", vertices = mMesh.vertices, normals = mMesh.normals, uv = mMesh.uv, uv2 = mMesh.uv2, colors = mMesh.colors, triangles = mMesh.triangles, bounds = mMesh.bounds };
                mOwned = true;
                return mMesh;
            }
            set { mMesh = value; mOwned = true; }
        }
    }

    public class Renderer : Component
    {
        private Material[] mMaterials = new Material[0];
        private bool[] mOwned = new bool[0];

        public bool enabled { get; set; } = true;
        /// <summary>
        /// The layer name and ID are stored independently, while in Unity setting either one
        /// updates the other.
        /// </summary>
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        /// <summary>
        /// This only checks enabled and active state, whereas Unity reports whether any camera
        /// actually renders the object.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get => mMaterials.Length > 0 ? mMaterials[0] : null;
            set => Assign(0, value, false);
        }

        public Material[] sharedMaterials
        {
            get => (Material[])mMaterials.Clone();
            set
            {
                mMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                mOwned = new bool[mMaterials.Length];
            }
        }

        public Material material
        {
            get => Instance(0);
            set => Assign(0, value, true);
        }

        public Material[] materials
        {
            get
            {
                Material[] all = new Material[mMaterials.Length];
                for (int i = 0; i < all.Length; i++) all[i] = Instance(i);
                return all;
            }
            set
            {
                mMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                mOwned = new bool[mMaterials.Length];
                for (int i = 0; i < mOwned.Length; i++) mOwned[i] = true;
            }
        }

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                MeshFilter filter = GetComponent<MeshFilter>();
                if (t == null) return default;
                if (filter == null || filter.sharedMesh == null) return new Bounds(t.position, Vector3.zero);
                Bounds local = filter.sharedMesh.bounds;
                Bounds world = new Bounds(t.TransformPoint(local.min), Vector3.zero);
                Vector3 lo = local.min, hi = local.max;
                for (int i = 1; i < 8; i++)
                    world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
                return world;
            }
        }

        private Material Instance(int index)
        {
            if (index >= mMaterials.Length || mMaterials[index] == null)
            {
                Assign(index, new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" }, true);
            }
            else if (!mOwned[index])
            {
                Material source = mMaterials[index];
                Assign(index, new Material(source) { name = source.name + " (Instance)" }, true);
            }
            return mMaterials[index];
        }

        private void Assign(int index, Material value, bool owned)
        {
            int length = Math.Max(mMaterials.Length, index + 1);
            Material[] materials = new Material[length];
            bool[] flags = new bool[length];
            Array.Copy(mMaterials, materials, mMaterials.Length);
            Array.Copy(mOwned, flags, mOwned.Length);
            materials[index] = value;
            flags[index] = owned;
            mMaterials = materials;
            mOwned = flags;
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool autodestruct { get; set; }
        /// <summary>
        /// An empty body: no trail points are kept, whereas Unity removes them.
        /// </summary>
        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Playback starts at construction regardless of playOnAwake, and startDelay is never
        /// applied to the timing, unlike Unity, where both take effect.
        /// </summary>
        private bool mPlaying = true;
        private bool mPaused;
        private float mStartedAt = Time.time;
        private float mPausedAt;

        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float playbackSpeed { get; set; } = 1f;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float emissionRate { get; set; } = 10f;
        public int maxParticles { get; set; } = 1000;
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying => mPlaying && !mPaused && (loop || Elapsed() < duration);
        public bool isPaused => mPaused;
        public bool isStopped => !isPlaying && !mPaused;
        public bool isEmitting => isPlaying;
        /// <summary>
        /// Always zero, since no particles are simulated, whereas Unity counts the live particles.
        /// </summary>
        public int particleCount => 0;

        public float time
        {
            get
            {
                if (!mPlaying && !mPaused) return 0f;
                float t = Elapsed();
                return loop && duration > 0f ? t % duration : Math.Min(t, duration);
            }
            set => mStartedAt = (mPaused ? mPausedAt : Time.time) - value / (playbackSpeed == 0f ? 1f : playbackSpeed);
        }

        public bool IsAlive() => IsAlive(true);
        /// <summary>
        /// withChildren is ignored and liveness equals isPlaying, while Unity counts a system alive
        /// as long as any of its particles remain.
        /// </summary>
        public bool IsAlive(bool withChildren) => isPlaying;

        public void Play() => Play(true);
        public void Play(bool withChildren) => Each(withChildren, p => p.DoPlay());
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Each(withChildren, p => { p.mPlaying = false; p.mPaused = false; });
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) => Each(withChildren, p => p.DoPause());
        public void Clear() => Clear(true);
        /// <summary>
        /// An empty body, since there are no particles to remove.
        /// </summary>
        public void Clear(bool withChildren) { }
        public void Simulate(float t) => Simulate(t, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);

        public void Simulate(float t, bool withChildren, bool restart)
        {
            Each(withChildren, p =>
            {
                float from = restart ? 0f : p.time;
                p.mPlaying = true;
                p.mPaused = true;
                p.mPausedAt = Time.time;
                p.mStartedAt = p.mPausedAt - (from + t) / (p.playbackSpeed == 0f ? 1f : p.playbackSpeed);
            });
        }

        private void DoPlay()
        {
            if (mPaused)
            {
                mStartedAt += Time.time - mPausedAt;
                mPaused = false;
            }
            else if (!isPlaying)
            {
                mStartedAt = Time.time;
            }
            mPlaying = true;
        }

        private void DoPause()
        {
            if (mPaused) return;
            if (!isPlaying) mStartedAt = Time.time;
            mPlaying = true;
            mPaused = true;
            mPausedAt = Time.time;
        }

        private float Elapsed() => ((mPaused ? mPausedAt : Time.time) - mStartedAt) * playbackSpeed;

        private void Each(bool withChildren, Action<ParticleSystem> action)
        {
            if (!withChildren || gameObject == null)
            {
                action(this);
                return;
            }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) action(p);
        }
    }
}
