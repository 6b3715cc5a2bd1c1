// Stand-in for the game engine: not the engine itself. A particle system keeps its settings and
// whether it plays; nothing is emitted, so it holds no particles.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }
		public bool loop { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public int maxParticles { get; set; } = 1000;
		public int particleCount { get { return 0; } }
		public Color startColor { get; set; } = Color.white;
		public float startLifetime { get; set; } = 5f;
		public float startRotation { get; set; }
		public float startSize { get; set; } = 1f;

		// Play and Stop reach the particle systems below this one too.
		public void Play()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>()) system.m_Playing = true;
		}

		public void Stop()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>()) system.m_Playing = false;
		}

		/// <summary>Copies the live particles into the array and returns how many: none.</summary>
		public int GetParticles(Particle[] particles) { return 0; }

		public void SetParticles(Particle[] particles, int size) {}

		public struct Particle
		{
			public Color32 color { get; set; }
			public Vector3 velocity { get; set; }
			public float startLifetime { get; set; }
			public float lifetime { get; set; }
		}
	}
}
