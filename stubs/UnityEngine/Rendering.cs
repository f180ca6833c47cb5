// Stand-in for Unity's engine: renderers, meshes and materials (data holders; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _materials = new Material[0];
        // The materials this renderer cloned for itself (via material/materials), as Unity.
        [System.NonSerialized] private HashSet<Material> _instances;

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

        // Reading clones the shared material for this renderer once, as Unity does.
        public Material material
        {
            get
            {
                if (_materials.Length == 0) return null;
                _materials[0] = instanceOf(_materials[0]);
                return _materials[0];
            }
            set => sharedMaterial = value;
        }

        private Material instanceOf(Material shared_)
        {
            if (shared_ == null) return null;
            if (_instances == null) _instances = new HashSet<Material>();
            if (_instances.Contains(shared_)) return shared_;
            var instance = new Material(shared_);
            instance.name = shared_.name + " (Instance)";
            _instances.Add(instance);
            return instance;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh _sharedMesh;
        [SerializeField] private List<float> _blendShapeWeights = new List<float>();

        public Mesh sharedMesh { get => _sharedMesh; set => _sharedMesh = value; }

        public void SetBlendShapeWeight(int index, float value)
        {
            while (_blendShapeWeights.Count <= index) _blendShapeWeights.Add(0f);
            _blendShapeWeights[index] = value;
        }

        public float GetBlendShapeWeight(int index) => index < _blendShapeWeights.Count ? _blendShapeWeights[index] : 0f;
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
        public Texture mainTexture;

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            mainTexture = source.mainTexture;
        }

        // Stand-in: Unity's string constructor took shader source; here the string is the name.
        public Material(string name_)
        {
            name = name_;
        }
    }
}
