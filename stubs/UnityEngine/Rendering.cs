// Stand-in for Unity's engine: renderers, meshes and materials (data holders; nothing is drawn).

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _materials = new Material[0];

        public bool enabled { get => _enabled; set => _enabled = value; }

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                if (_materials.Length == 0) _materials = new Material[1];
                _materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // Stand-in: only set here, so no per-renderer copy is made.
        public Material material
        {
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh _sharedMesh;

        public Mesh sharedMesh { get => _sharedMesh; set => _sharedMesh = value; }

        // Nothing is drawn, so a weight has nothing to bend.
        public void SetBlendShapeWeight(int index, float value)
        {
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh _sharedMesh;

        public Mesh sharedMesh { get => _sharedMesh; set => _sharedMesh = value; }

        // Unity would hand out a per-filter copy on read; the stand-in meshes hold only a name.
        public Mesh mesh { get => _sharedMesh; set => _sharedMesh = value; }
    }

    public class Mesh : Object
    {
        public Mesh() { }
    }

    public class Material : Object
    {
        public int renderQueue = 2000;

        // Stand-in: Unity's string constructor took shader source; here the string is the name.
        public Material(string name_)
        {
            name = name_;
        }
    }
}
