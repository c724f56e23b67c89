// Stand-in for the engine's UnityEngine.ParticleSystem: play state and emission rate as data, no particles.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		MinMaxCurve m_Rate = new MinMaxCurve(10f);

		public bool isPlaying { get { return m_Playing && gameObject.activeInHierarchy; } }
		public void Play() { m_Playing = true; }

		// A view on the system: setting through any copy changes the system itself.
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }
			public MinMaxCurve rate { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) { this.constant = constant; }
			public float constant { get; set; }
		}
	}
}
