// Stand-in for Unity's engine: UnityEngine.ParticleSystem (duration only; no particles).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 5f;

        public float duration { get => _duration; set => _duration = value; }

        public void Stop(bool withChildren = true)
        {
        }
    }
}
