// Stand-in for Unity's engine: UnityEngine.ParticleSystem (play state and duration only; no particles).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 5f;
        [SerializeField] private bool _playOnAwake = true;
        [System.NonSerialized] private bool _played;
        [System.NonSerialized] private bool _stopped;

        public float duration { get => _duration; set => _duration = value; }
        public bool playOnAwake { get => _playOnAwake; set => _playOnAwake = value; }

        public bool isPlaying => !_stopped && (_played || _playOnAwake);

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in systems(withChildren))
            {
                ps._played = true;
                ps._stopped = false;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in systems(withChildren)) ps._stopped = true;
        }

        private ParticleSystem[] systems(bool withChildren_)
            => withChildren_ ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
    }
}
