// Stand-in for the Unity engine: Mesh, mesh components, renderers, Material and Shader.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector3[] m_normals = new Vector3[0];
        Vector4[] m_tangents = new Vector4[0];
        Vector2[] m_uv = new Vector2[0];
        Vector2[] m_uv2 = new Vector2[0];
        Color[] m_colors = new Color[0];
        int[] m_triangles = new int[0];
        Bounds m_bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            // A vertex array smaller than the current triangles reference is accepted here without
            // any check, whereas Unity logs an error and refuses it.
            set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_normals.Clone(); }
            set { m_normals = CheckChannel(value, "normals"); }
        }

        public Vector4[] tangents
        {
            // Tangents can only be set in this stub; Unity's Mesh also has a getter that returns a
            // copy.
            set { m_tangents = CheckChannel(value, "tangents"); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_uv.Clone(); }
            set { m_uv = CheckChannel(value, "uv"); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])m_uv2.Clone(); }
            set { m_uv2 = CheckChannel(value, "uv2"); }
        }

        public Color[] colors
        {
            get { return (Color[])m_colors.Clone(); }
            set { m_colors = CheckChannel(value, "colors"); }
        }

        /// <summary>
        /// Indices, three a triangle; an index past the vertices is refused (logged, mesh kept).
        /// Setting them recalculates the bounds.
        /// </summary>
        public int[] triangles
        {
            get { return (int[])m_triangles.Clone(); }
            set
            {
                int[] indices = value ?? new int[0];
                if (indices.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int index in indices)
                {
                    if (index < 0 || index >= m_vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + m_vertices.Length);
                        return;
                    }
                }
                m_triangles = (int[])indices.Clone();
                RecalculateBounds();
            }
        }

        public int vertexCount
        {
            get { return m_vertices.Length; }
        }

        public Bounds bounds
        {
            get { return m_bounds; }
        }

        T[] CheckChannel<T>(T[] value, string channel)
        {
            if (value == null || value.Length == 0)
            {
                return new T[0];
            }
            if (value.Length != m_vertices.Length)
            {
                Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return GetChannel<T>(channel);
            }
            return (T[])value.Clone();
        }

        T[] GetChannel<T>(string channel)
        {
            switch (channel)
            {
                case "normals": return (T[])(object)m_normals;
                case "tangents": return (T[])(object)m_tangents;
                case "uv": return (T[])(object)m_uv;
                case "uv2": return (T[])(object)m_uv2;
                default: return (T[])(object)m_colors;
            }
        }

        /// <summary>
        /// Each vertex normal is the normalised sum of the face normals of its triangles, each
        /// weighted by the triangle's area.
        /// </summary>
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[m_vertices.Length];
            for (int i = 0; i + 2 < m_triangles.Length; i += 3)
            {
                int a = m_triangles[i];
                int b = m_triangles[i + 1];
                int c = m_triangles[i + 2];
                // The cross product's length is twice the area: it carries the weight.
                Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                sums[a] += face;
                sums[b] += face;
                sums[c] += face;
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            m_normals = sums;
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                m_bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_vertices[0];
            Vector3 max = m_vertices[0];
            foreach (Vector3 v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            m_bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>
        /// Replaces this mesh's data with the given meshes' put together, each transformed by its
        /// matrix, triangles re-indexed; a channel that some meshes lack is filled with defaults.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            if (combine == null)
            {
                throw new ArgumentNullException("combine");
            }
            bool anyNormals = false, anyTangents = false, anyUv = false, anyUv2 = false, anyColors = false;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                anyNormals |= ci.mesh.m_normals.Length > 0;
                anyTangents |= ci.mesh.m_tangents.Length > 0;
                anyUv |= ci.mesh.m_uv.Length > 0;
                anyUv2 |= ci.mesh.m_uv2.Length > 0;
                anyColors |= ci.mesh.m_colors.Length > 0;
            }
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector4> tangents = new List<Vector4>();
            List<Vector2> uv = new List<Vector2>();
            List<Vector2> uv2 = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int> triangles = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null)
                {
                    continue;
                }
                Matrix4x4 matrix = ci.transform;
                int offset = vertices.Count;
                int count = m.m_vertices.Length;
                for (int i = 0; i < count; i++)
                {
                    vertices.Add(matrix.MultiplyPoint3x4(m.m_vertices[i]));
                    if (anyNormals)
                    {
                        normals.Add(m.m_normals.Length == count ? TransformNormal(matrix, m.m_normals[i]) : Vector3.zero);
                    }
                    if (anyTangents)
                    {
                        Vector4 t = m.m_tangents.Length == count ? m.m_tangents[i] : new Vector4(1f, 0f, 0f, 1f);
                        Vector3 direction = matrix.MultiplyVector(new Vector3(t.x, t.y, t.z)).normalized;
                        tangents.Add(new Vector4(direction.x, direction.y, direction.z, t.w));
                    }
                    if (anyUv)
                    {
                        uv.Add(m.m_uv.Length == count ? m.m_uv[i] : Vector2.zero);
                    }
                    if (anyUv2)
                    {
                        uv2.Add(m.m_uv2.Length == count ? m.m_uv2[i] : Vector2.zero);
                    }
                    if (anyColors)
                    {
                        colors.Add(m.m_colors.Length == count ? m.m_colors[i] : Color.white);
                    }
                }
                foreach (int index in m.m_triangles)
                {
                    triangles.Add(index + offset);
                }
            }
            m_vertices = vertices.ToArray();
            m_normals = normals.ToArray();
            m_tangents = tangents.ToArray();
            m_uv = uv.ToArray();
            m_uv2 = uv2.ToArray();
            m_colors = colors.ToArray();
            m_triangles = triangles.ToArray();
            RecalculateBounds();
        }

        /// <summary>
        /// Normal through the inverse transpose of the matrix's 3x3 part (its cofactor matrix,
        /// signed by the determinant), normalised.
        /// </summary>
        static Vector3 TransformNormal(Matrix4x4 m, Vector3 n)
        {
            float c00 = m.m11 * m.m22 - m.m12 * m.m21;
            float c01 = m.m12 * m.m20 - m.m10 * m.m22;
            float c02 = m.m10 * m.m21 - m.m11 * m.m20;
            float c10 = m.m02 * m.m21 - m.m01 * m.m22;
            float c11 = m.m00 * m.m22 - m.m02 * m.m20;
            float c12 = m.m01 * m.m20 - m.m00 * m.m21;
            float c20 = m.m01 * m.m12 - m.m02 * m.m11;
            float c21 = m.m02 * m.m10 - m.m00 * m.m12;
            float c22 = m.m00 * m.m11 - m.m01 * m.m10;
            float det = m.m00 * c00 + m.m01 * c01 + m.m02 * c02;
            Vector3 r = new Vector3(
                c00 * n.x + c10 * n.y + c20 * n.z,
                c01 * n.x + c11 * n.y + c21 * n.z,
                c02 * n.x + c12 * n.y + c22 * n.z);
            if (det < 0f)
            {
                r = -r;
            }
            return r.normalized;
        }

        internal override Object CloneObject()
        {
            Mesh copy = (Mesh)base.CloneObject();
            copy.m_vertices = (Vector3[])m_vertices.Clone();
            copy.m_normals = (Vector3[])m_normals.Clone();
            copy.m_tangents = (Vector4[])m_tangents.Clone();
            copy.m_uv = (Vector2[])m_uv.Clone();
            copy.m_uv2 = (Vector2[])m_uv2.Clone();
            copy.m_colors = (Color[])m_colors.Clone();
            copy.m_triangles = (int[])m_triangles.Clone();
            return copy;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;
        bool m_ownsMesh;

        /// <summary>
        /// The mesh this filter owns: on first use a shared mesh is duplicated (and the copy
        /// becomes the shared one), or a new empty mesh is made when there is none.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                {
                    m_mesh = new Mesh();
                    m_ownsMesh = true;
                }
                else if (!m_ownsMesh)
                {
                    Mesh copy = (Mesh)m_mesh.CloneObject();
                    copy.name = m_mesh.name + " Instance";
                    m_mesh = copy;
                    m_ownsMesh = true;
                }
                return m_mesh;
            }
            set
            {
                m_mesh = value;
                m_ownsMesh = true;
            }
        }

        public Mesh sharedMesh
        {
            get { return m_mesh; }
            set
            {
                m_mesh = value;
                m_ownsMesh = false;
            }
        }

        internal override void AfterCopy()
        {
            m_ownsMesh = false;
        }
    }

    public class Renderer : Component
    {
        Material m_material;

        public Material sharedMaterial
        {
            get { return m_material; }
            set { m_material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
        bool m_receiveShadows = true;
        Rendering.ShadowCastingMode m_shadowCastingMode = Rendering.ShadowCastingMode.On;

        /// <summary>
        /// This and shadowCastingMode can only be set in this stub; in Unity both can also be read
        /// back.
        /// </summary>
        public bool receiveShadows
        {
            set { m_receiveShadows = value; }
        }

        public Rendering.ShadowCastingMode shadowCastingMode
        {
            set { m_shadowCastingMode = value; }
        }

        /// <summary>
        /// World-space box around the MeshFilter's mesh bounds on the same GameObject.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh m = filter != null ? filter.sharedMesh : null;
                if (m == null || transform == null)
                {
                    return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
                }
                Bounds local = m.bounds;
                Matrix4x4 matrix = transform.localToWorldMatrix;
                Vector3 half = local.size * 0.5f;
                Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + new Vector3(
                        (i & 1) == 0 ? -half.x : half.x,
                        (i & 2) == 0 ? -half.y : half.y,
                        (i & 4) == 0 ? -half.z : half.z);
                    Vector3 w = matrix.MultiplyPoint3x4(corner);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
        bool m_loop;

        public int positionCount
        {
            get { return m_positions.Length; }
            set
            {
                int count = Math.Max(0, value);
                Array.Resize(ref m_positions, count);
            }
        }

        public bool loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return m_positions[index];
        }

        /// <summary>
        /// Sets the first positions (as many as both the array and positionCount allow).
        /// </summary>
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null)
            {
                throw new ArgumentNullException("positions");
            }
            Array.Copy(positions, m_positions, Math.Min(positions.Length, m_positions.Length));
        }

        /// <summary>
        /// Copies the positions into the array (as many as fit) and returns how many it copied.
        /// </summary>
        public int GetPositions(Vector3[] positions)
        {
            if (positions == null)
            {
                throw new ArgumentNullException("positions");
            }
            int count = Math.Min(positions.Length, m_positions.Length);
            Array.Copy(m_positions, positions, count);
            return count;
        }

        internal override void AfterCopy()
        {
            base.AfterCopy();
            m_positions = (Vector3[])m_positions.Clone();
        }
    }

    public class Collider : Component
    {
    }

    public class MeshCollider : Collider
    {
        Mesh m_sharedMesh;

        public Mesh sharedMesh
        {
            // The mesh can only be set in this stub, unlike Unity's MeshCollider.sharedMesh, which
            // can also be read.
            set { m_sharedMesh = value; }
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader()
        {
        }

        /// <summary>
        /// The shader of that name (one object a name).
        /// </summary>
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                Shader shader;
                // Any name, even an unknown one, yields a Shader here, unlike Unity's Shader.Find,
                // which returns null when no shader of that name exists.
                if (!shaders.TryGetValue(name ?? "", out shader))
                {
                    shader = new Shader();
                    shader.name = name ?? "";
                    shaders[shader.name] = shader;
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        Shader m_shader;
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            m_shader = shader;
        }

        public Material(Material source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            m_shader = source.m_shader;
            name = source.name;
            foreach (KeyValuePair<string, Texture> pair in source.m_textures)
            {
                m_textures[pair.Key] = pair.Value;
            }
        }

        public Texture mainTexture
        {
            // mainTexture can only be set in this stub; Unity's property can also be read.
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string name, Texture value)
        {
            m_textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture texture;
            return m_textures.TryGetValue(name, out texture) ? texture : null;
        }

        internal override Object CloneObject()
        {
            return new Material(this);
        }
    }
}
