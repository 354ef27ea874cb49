// Stands in for the engine's rendering types: they keep the state the scripts read back and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        Depth = 3,
        Nothing = 4,
    }

    public enum TransparencySortMode
    {
        Default,
        Perspective,
        Orthographic,
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public TransparencySortMode transparencySortMode;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.s_lstObjects)
                {
                    Camera c = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (c != null && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        float Aspect
        {
            get { return rect.width * Screen.width / (rect.height * Screen.height); }
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            return new Vector3((p.x - rect.x * Screen.width) / (rect.width * Screen.width), (p.y - rect.y * Screen.height) / (rect.height * Screen.height), p.z);
        }

        /// <summary>
        /// Always maps as an orthographic camera, whatever orthographic holds, and takes p.z as a
        /// local depth offset; Unity uses the perspective projection when orthographic is false.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector3 local = new Vector3((p.x * 2f - 1f) * orthographicSize * Aspect, (p.y * 2f - 1f) * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(p));
        }

        /// <summary>
        /// Likewise only inverts the orthographic mapping; Unity projects through the perspective
        /// frustum when orthographic is false.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float vx = (local.x / (orthographicSize * Aspect) + 1f) * 0.5f;
            float vy = (local.y / orthographicSize + 1f) * 0.5f;
            return new Vector3((rect.x + vx * rect.width) * Screen.width, (rect.y + vy * rect.height) * Screen.height, local.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material sharedMaterial;
        public Material[] materials = new Material[0];
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
    }

    public class Shader : Object
    {
        internal Shader()
        {
        }

        /// <summary>
        /// Gives a new Shader carrying the name for any name, unlike Unity, which returns null when
        /// no shader of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_dicColor = new Dictionary<string, Color>();

        public Shader shader;
        public Texture mainTexture;
        public Vector2 mainTextureOffset = Vector2.zero;
        public Vector2 mainTextureScale = Vector2.one;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_dicColor.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color)
        {
            m_dicColor[propertyName] = color;
        }
    }

    public class Texture : Object
    {
        internal int m_nWidth = 1;
        internal int m_nHeight = 1;

        public int width { get { return m_nWidth; } }
        public int height { get { return m_nHeight; } }

        /// <summary>
        /// Returns the object's instance id, not a graphics-API texture handle as Unity does.
        /// </summary>
        public int GetNativeTextureID()
        {
            return GetInstanceID();
        }
    }

    public class Texture2D : Texture
    {
    }

    public class Font : Object
    {
    }

    public sealed class Sprite : Object
    {
        Texture2D m_texture;
        Rect m_rect;
        Bounds m_bounds;

        public Texture2D texture { get { return m_texture; } }
        public Rect rect { get { return m_rect; } }
        public Bounds bounds { get { return m_bounds; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsToUnits)
        {
            Sprite s = new Sprite();
            s.m_texture = texture;
            s.m_rect = rect;
            Vector3 size = new Vector3(rect.width / pixelsToUnits, rect.height / pixelsToUnits, 0f);
            s.m_bounds = new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f), size);
            return s;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        /// <summary>
        /// Fixed at 1 in this stub; Unity reports the mesh's real number of submeshes.
        /// </summary>
        public int subMeshCount { get { return 1; } }

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        /// <summary>
        /// Only appends vertices, uv and re-offset triangles in order: mergeSubMeshes and
        /// useMatrices are ignored and subMeshIndex is unused, whereas Unity applies each
        /// instance's transform when useMatrices is true.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> lstVert = new List<Vector3>();
            List<Vector2> lstUV = new List<Vector2>();
            List<int> lstTri = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                foreach (int n in ci.mesh.triangles)
                {
                    lstTri.Add(n + lstVert.Count);
                }
                lstVert.AddRange(ci.mesh.vertices);
                lstUV.AddRange(ci.mesh.uv);
            }
            vertices = lstVert.ToArray();
            uv = lstUV.ToArray();
            triangles = lstTri.ToArray();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class ParticleSystem : Component
    {
        bool m_bPlaying;
        bool m_bPaused;

        public float time;
        public bool isPlaying { get { return m_bPlaying; } }
        public bool isPaused { get { return m_bPaused; } }
        public bool isStopped { get { return !m_bPlaying && !m_bPaused; } }

        public void Play()
        {
            m_bPlaying = true;
            m_bPaused = false;
        }

        public void Pause()
        {
            m_bPaused = m_bPlaying;
            m_bPlaying = false;
        }

        public void Stop()
        {
            m_bPlaying = false;
            m_bPaused = false;
            time = 0f;
        }

        /// <summary>
        /// Empty in this stub, which holds no particles; Unity removes the system's live particles.
        /// </summary>
        public void Clear()
        {
        }
    }
}
