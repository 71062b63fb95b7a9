// Stand-in of the mesh components: MeshFilter, MeshRenderer, SpriteRenderer, BoxCollider and MeshCollider hold their mesh, materials and bounds, RaycastHit its point, a LineRenderer its positions; nothing is drawn or collided (Physics rays hit nothing).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed partial class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public partial class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        private Material[] m_Materials = new Material[0];

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set => m_Materials = value == null ? new Material[0] : new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value ?? new Material[0];
        }

        /// <summary>The renderer's own copy of its material (made from sharedMaterial at first use), as Unity gives it.</summary>
        public Material material
        {
            get
            {
                if (m_OwnMaterial == null || sharedMaterial != m_OwnMaterial)
                {
                    m_OwnMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    sharedMaterial = m_OwnMaterial;
                }
                return m_OwnMaterial;
            }
            set => sharedMaterial = value;
        }

        /// <summary>The renderer's own materials (one in this stand-in).</summary>
        public Material[] materials => new[] { material };

        private Material m_OwnMaterial;

        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SpriteRenderer : Renderer
    {
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    /// <summary>Nothing collides in this stand-in: a ray hits nothing.</summary>
    public static partial class Physics
    {
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask) => 0;
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;
    }

    public partial class MeshCollider : Collider
    {
        private Mesh m_SharedMesh;
        private bool m_Set;

        /// <summary>Until set, the mesh of the MeshFilter beside it (as Unity assigns it when the collider is added).</summary>
        public Mesh sharedMesh
        {
            get => m_Set ? m_SharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
            set
            {
                m_SharedMesh = value;
                m_Set = true;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }


        public int GetPositions(Vector3[] positions)
        {
            int count = System.Math.Min(positions.Length, m_Positions.Length);
            System.Array.Copy(m_Positions, positions, count);
            return count;
        }
    }
}
