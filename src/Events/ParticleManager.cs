using Types;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// The particle effects of the board, one system per ParticleType.
    /// </summary>
    public class ParticleManager : MonoBehaviour
    {
        public static ParticleManager Instance { get; private set; }

        /// <summary>
        /// Copied by the apartments for their appliances' happiness effect.
        /// </summary>
        public ParticleSystem Happiness;

        /// <summary>
        /// Indexed by ParticleType.
        /// </summary>
        [SerializeField]
        private ParticleSystem[] _particles;

        private void Awake()
        {
            Instance = this;
        }

        public void EmitParticles(ParticleType type, int count, Vector3 position)
        {
            var particles = _particles[(int) type];
            particles.transform.position = position;
            particles.Emit(count);
        }
    }
}
