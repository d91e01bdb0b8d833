// Stand-in for Unity's engine API (not the engine): particle systems; they keep their settings and play state, and emit no particles.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmitting = 1 }

	public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2 }

	public partial class ParticleSystemRenderer : Renderer { }

	public struct ParticleCollisionEvent
	{
		public Vector3 intersection { get; set; }
		public Vector3 normal { get; set; }
		public Vector3 velocity { get; set; }
		public Component colliderComponent { get; set; }
	}

	public static partial class ParticlePhysicsExtensions
	{
		// No particles fly, so none collides.
		public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
		{
			collisionEvents.Clear();
			return 0;
		}
	}

	public partial class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			float min;
			public MinMaxCurve(float min, float max) { this.min = min; constantMax = max; }
			public float constantMax { get; set; }
			public float constant { get { return constantMax; } set { min = constantMax = value; } }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant, constant); }
		}

		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color) { this.color = color; }
			public Color color { get; set; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct Particle
		{
			public float remainingLifetime { get; set; }
		}

		// The modules are handles onto their system, as in Unity: setting through a copy changes the system.
		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value; } }
			public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value; } }
			public ParticleSystemStopAction stopAction { get { return ps.stopAction; } set { ps.stopAction = value; } }
			public bool useUnscaledTime { get { return ps.useUnscaledTime; } set { ps.useUnscaledTime = value; } }
			public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
		}

		MinMaxGradient startColor = new MinMaxGradient(Color.white);
		MinMaxCurve startSize = 1f;
		ParticleSystemStopAction stopAction;
		bool useUnscaledTime;
		int maxParticles = 1000;
		bool emissionEnabled = true;
		MinMaxCurve rateOverTime = 10f;
		bool playing;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public bool isEmitting { get { return playing && emissionEnabled; } }
		public bool isStopped { get { return !playing; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play(bool withChildren = true)
		{
			foreach (var ps in Systems(withChildren)) ps.playing = true;
		}

		/// <summary>
		/// Each system counts as stopped at once, and the stopAction set through main is never
		/// carried out here, whereas Unity disables or destroys the GameObject once a stopped
		/// system's particles are gone.
		/// </summary>
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			foreach (var ps in Systems(withChildren)) ps.playing = false;
		}

		public void Clear(bool withChildren = true) { }

		public int GetParticles(Particle[] particles) { return 0; }
		public void SetParticles(Particle[] particles, int size) { }
	}
}
