// Stand-in for the Unity engine (UnityEngine.ParticleSystem, its modules, MinMaxCurve/MinMaxGradient,
// Burst, Particle, EmitParams, ParticleSystemRenderer and the particle enums): plain, no rendering.
// A system keeps its module settings and its live particles: Emit adds particles, which age with
// Time.time and die at the end of their lifetime; a playing system emits at its rate over time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
	public enum ParticleSystemShapeMultiModeValue { Random = 0, Loop = 1, PingPong = 2, BurstSpread = 3 }

	public sealed class ParticleSystemRenderer : Renderer { }

	public sealed class ParticleSystem : Component
	{
		// ---- settings behind the modules --------------------------------------------------------
		sealed class Settings
		{
			// main
			public float duration = 5f;
			public bool loop = true;
			public bool prewarm;
			public MinMaxCurve startLifetime = 5f;
			public MinMaxCurve startSpeed = 5f;
			public MinMaxCurve startSize = 1f;
			public MinMaxCurve startRotation = 0f;
			public MinMaxGradient startColor = new Color(1f, 1f, 1f, 1f);
			public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
			public float simulationSpeed = 1f;
			public int maxParticles = 1000;
			// emission
			public bool emissionEnabled = true;
			public MinMaxCurve rateOverTime = 10f;
			public Burst[] bursts = new Burst[0];
			// shape
			public float radius = 1f;
			public float angle = 25f;
			public ParticleSystemShapeMultiModeValue arcMode = ParticleSystemShapeMultiModeValue.Random;
			public MinMaxCurve arcSpeed = 1f;
			public Vector3 box = new Vector3(1f, 1f, 1f);
			// velocity over lifetime
			public MinMaxCurve velocityX = 0f, velocityY = 0f;
			// texture sheet animation
			public int rowIndex;

			public Settings Copy() { var s = (Settings)MemberwiseClone(); s.bursts = (Burst[])bursts.Clone(); return s; }
		}

		// Settings and particles belong to this component. The engine's copying (Instantiate) does
		// not remap a weak reference, so a copied system sees that they are not its own and copies
		// them on first use.
		Settings m_Settings = new Settings();
		List<Particle> m_Particles = new List<Particle>();
		WeakReference m_Owner;

		bool m_Playing;
		bool m_Emitting;
		float m_Time;                 // time since Play, in system time
		float m_LastClock = float.NaN;
		float m_EmitCarry;
		uint m_RandomSeed;
		System.Random m_Random = new System.Random();

		Settings S { get { Own(); return m_Settings; } }
		List<Particle> Live { get { Own(); return m_Particles; } }

		void Own()
		{
			if (m_Owner != null && ReferenceEquals(m_Owner.Target, this)) return;
			m_Settings = m_Settings.Copy();
			m_Particles = new List<Particle>(m_Particles);
			m_Random = new System.Random();
			m_Owner = new WeakReference(this);
		}

		// ---- simulation ----------------------------------------------------------------------
		static float Now { get { return Time.time; } }

		/// <summary>
		/// This is the only place the system moves forward in time, and it runs only when
		/// isPlaying, Play, Stop, Clear, Emit, GetParticles or SetParticles is called. Between
		/// those calls nothing ages, dies or is emitted, and the whole gap is then simulated in one
		/// step, with the rate sampled once. Unity instead simulates every frame whether or not the
		/// system is read.
		/// </summary>
		void Advance()
		{
			float now = Now;
			if (float.IsNaN(m_LastClock)) { m_LastClock = now; return; }
			float dt = now - m_LastClock;
			m_LastClock = now;
			if (dt <= 0f || !m_Playing) return;
			dt *= S.simulationSpeed;

			var live = Live;
			for (int i = live.Count - 1; i >= 0; i--)
			{
				Particle p = live[i];
				p.remainingLifetime -= dt;
				if (p.remainingLifetime <= 0f) { live.RemoveAt(i); continue; }
				p.position += p.velocity * dt;
				live[i] = p;
			}

			if (m_Emitting)
			{
				float before = m_Time;
				m_Time += dt;
				float spanEnd = m_Time;
				if (!S.loop && m_Time >= S.duration)
				{
					spanEnd = S.duration;
					m_Emitting = false;
				}
				if (S.emissionEnabled)
				{
					float span = Math.Max(0f, spanEnd - before);
					m_EmitCarry += S.rateOverTime.Evaluate(m_Random) * span;
					int n = (int)m_EmitCarry;
					m_EmitCarry -= n;
					n += BurstCount(before, spanEnd);
					if (n > 0) EmitInternal(n, null);
				}
			}

			if (!m_Emitting && live.Count == 0) m_Playing = false;
		}

		void EmitInternal(int count, EmitParams? emitParams)
		{
			var live = Live;
			var s = S;
			for (int i = 0; i < count && live.Count < s.maxParticles; i++)
			{
				// Velocity is never set, so every particle stays where it was emitted. Unity
				// launches particles at startSpeed in a direction given by the shape.
				var p = new Particle();
				p.startLifetime = s.startLifetime.Evaluate(m_Random);
				p.remainingLifetime = p.startLifetime;
				p.startSize = s.startSize.Evaluate(m_Random);
				p.rotation = s.startRotation.Evaluate(m_Random);
				p.startColor = s.startColor.Evaluate(m_Random);
				p.position = s.simulationSpace == ParticleSystemSimulationSpace.World && transform != null ? transform.position : Vector3.zero;
				if (emitParams.HasValue)
				{
					EmitParams e = emitParams.Value;
					if (e.m_PositionSet) p.position = e.position;
					if (e.m_LifetimeSet) { p.startLifetime = e.startLifetime; p.remainingLifetime = e.startLifetime; }
					if (e.m_ColorSet) p.startColor = e.startColor;
					if (e.m_RotationSet) p.rotation = e.rotation;
				}
				live.Add(p);
			}
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren || gameObject == null) { yield return this; yield break; }
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) yield return ps;
		}

		// ---- state ---------------------------------------------------------------------------
		public bool isPlaying { get { Advance(); return m_Playing; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (var ps in Systems(withChildren)) ps.PlaySelf();
		}
		void PlaySelf()
		{
			Advance();
			if (m_Playing && m_Emitting) return;
			m_Time = 0f;
			m_EmitCarry = 0f;
			m_Playing = true;
			m_Emitting = true;
			m_LastClock = Now;
			// Bursts at time 0 fire at once.
			if (S.emissionEnabled)
			{
				int n = BurstCount(-1f, 0f);
				if (n > 0) EmitInternal(n, null);
			}
		}

		// The particles of the bursts whose time falls in (from, to]; a looping system repeats them each cycle.
		int BurstCount(float from, float to)
		{
			int n = 0;
			var s = S;
			foreach (var b in s.bursts)
			{
				for (int cycle = 0; ; cycle++)
				{
					float t = b.m_Time + cycle * s.duration;
					if (t > to) break;
					if (t > from) n += (int)b.m_Count.Evaluate(m_Random);
					if (!s.loop || s.duration <= 0f) break;
				}
			}
			return n;
		}

		// Stops emitting; the live particles run out their lifetime.
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (var ps in Systems(withChildren)) ps.StopSelf();
		}
		void StopSelf()
		{
			Advance();
			m_Emitting = false;
			m_Time = 0f;
			if (Live.Count == 0) m_Playing = false;
		}

		public void Clear()
		{
			foreach (var ps in Systems(true))
			{
				ps.Advance();
				ps.Live.Clear();
				if (!ps.m_Emitting) ps.m_Playing = false;
			}
		}

		// Emitted particles are simulated even if the system was not playing.
		public void Emit(int count)
		{
			Advance();
			if (count <= 0) return;
			if (!m_Playing) { m_Playing = true; m_Emitting = false; m_LastClock = Now; }
			EmitInternal(count, null);
		}

		public void Emit(EmitParams emitParams, int count)
		{
			Advance();
			if (count <= 0) return;
			if (!m_Playing) { m_Playing = true; m_Emitting = false; m_LastClock = Now; }
			EmitInternal(count, emitParams);
		}

		public int GetParticles(Particle[] particles)
		{
			Advance();
			if (particles == null) throw new ArgumentNullException(nameof(particles));
			var live = Live;
			int n = Math.Min(particles.Length, live.Count);
			for (int i = 0; i < n; i++) particles[i] = live[i];
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			Advance();
			var live = Live;
			live.Clear();
			if (particles == null) return;
			size = Math.Min(size, particles.Length);
			for (int i = 0; i < size; i++)
				if (particles[i].remainingLifetime > 0f) live.Add(particles[i]);
			if (live.Count > 0) m_Playing = true;
		}

		// ---- modules ---------------------------------------------------------------------------
		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }
		public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }
		public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

		// ---- the old direct settings (they are the main and emission module's) ------------------
		public float duration { get { return S.duration; } }
		public bool loop { get { return S.loop; } set { S.loop = value; } }
		public float startLifetime { get { return S.startLifetime.constant; } set { S.startLifetime = value; } }
		public float startSpeed { get { return S.startSpeed.constant; } set { S.startSpeed = value; } }
		public float startSize { get { return S.startSize.constant; } set { S.startSize = value; } }
		public float startRotation { get { return S.startRotation.constant; } set { S.startRotation = value; } }
		public Color startColor { get { return S.startColor.color; } set { S.startColor = value; } }
		public int maxParticles { get { return S.maxParticles; } set { S.maxParticles = Math.Max(0, value); } }
		public ParticleSystemSimulationSpace simulationSpace { get { return S.simulationSpace; } set { S.simulationSpace = value; } }
		public float emissionRate { get { return S.rateOverTime.constant; } set { S.rateOverTime = value; } }
		public bool enableEmission { get { return S.emissionEnabled; } set { S.emissionEnabled = value; } }
		public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; m_Random = new System.Random((int)value); } }

		// ---- value types ---------------------------------------------------------------------------
		// A constant, or a random value between two constants.
		public struct MinMaxCurve
		{
			bool m_TwoConstants;
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant)
			{
				m_TwoConstants = false;
				constantMin = constant;
				constantMax = constant;
			}
			public MinMaxCurve(float min, float max)
			{
				m_TwoConstants = true;
				constantMin = min;
				constantMax = max;
			}
			// The curve with its max set to value and its min scaled along (a module's *Multiplier).
			internal MinMaxCurve WithMultiplier(float value)
			{
				MinMaxCurve c = this;
				c.constantMin = c.constantMax == 0f ? value : c.constantMin * value / c.constantMax;
				c.constantMax = value;
				return c;
			}

			// In the one-constant form min and max hold the same value.
			public float constant { get { return constantMax; } set { constantMin = value; constantMax = value; } }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }

			internal float Evaluate(System.Random random)
			{
				if (m_TwoConstants) return constantMin + (constantMax - constantMin) * (float)random.NextDouble();
				return constantMax;
			}
		}

		// A colour, or a random colour between two colours.
		public struct MinMaxGradient
		{
			bool m_TwoColors;
			Color m_Min;
			Color m_Max;

			public MinMaxGradient(Color min, Color max)
			{
				m_TwoColors = true;
				m_Min = min;
				m_Max = max;
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				var g = new MinMaxGradient();
				g.m_Min = color;
				g.m_Max = color;
				return g;
			}

			internal Color Evaluate(System.Random random)
			{
				if (!m_TwoColors) return m_Max;
				float t = (float)random.NextDouble();
				return new Color(m_Min.r + (m_Max.r - m_Min.r) * t, m_Min.g + (m_Max.g - m_Min.g) * t,
					m_Min.b + (m_Max.b - m_Min.b) * t, m_Min.a + (m_Max.a - m_Min.a) * t);
			}

			// The old form's single colour (the upper one of two).
			internal Color color { get { return m_Max; } }
		}

		public struct Burst
		{
			internal float m_Time;
			internal MinMaxCurve m_Count;

			public Burst(float time, short count)
			{
				m_Time = time;
				m_Count = new MinMaxCurve(count);
			}
		}

		public struct Particle
		{
			internal Vector3 position;
			internal Vector3 velocity;
			internal float startLifetime;
			internal float startSize;
			internal float rotation;
			internal Color32 startColor;

			public float remainingLifetime { get; set; }
		}

		// Values left unset keep the system's own settings.
		public struct EmitParams
		{
			internal bool m_PositionSet, m_LifetimeSet, m_ColorSet, m_RotationSet;
			Vector3 m_Position;
			float m_Lifetime, m_Rotation;
			Color32 m_Color;

			public Vector3 position { get { return m_Position; } set { m_Position = value; m_PositionSet = true; } }
			public float startLifetime { get { return m_Lifetime; } set { m_Lifetime = value; m_LifetimeSet = true; } }
			public Color32 startColor { get { return m_Color; } set { m_Color = value; m_ColorSet = true; } }
			public float rotation { get { return m_Rotation; } set { m_Rotation = value; m_RotationSet = true; } }

			public void ResetStartLifetime() { m_LifetimeSet = false; m_Lifetime = 0f; }
			public void ResetStartColor() { m_ColorSet = false; m_Color = default(Color32); }
		}

		// Modules are views on the system: setting a value through a copy of the module sets it on the system.
		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }
			Settings S { get { return m_System.S; } }

			public bool loop { get { return S.loop; } set { S.loop = value; } }
			public bool prewarm { get { return S.prewarm; } set { S.prewarm = value; } }
			public MinMaxCurve startLifetime { get { return S.startLifetime; } set { S.startLifetime = value; } }
			// Scales min and max together.
			public float startLifetimeMultiplier
			{
				get { return S.startLifetime.constantMax; }
				set
				{
					S.startLifetime = S.startLifetime.WithMultiplier(value);
				}
			}
			public MinMaxCurve startSpeed { get { return S.startSpeed; } set { S.startSpeed = value; } }
			public MinMaxCurve startSize { get { return S.startSize; } set { S.startSize = value; } }
			public MinMaxCurve startRotation { get { return S.startRotation; } set { S.startRotation = value; } }
			public MinMaxGradient startColor { get { return S.startColor; } set { S.startColor = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return S.simulationSpace; } set { S.simulationSpace = value; } }
			public float simulationSpeed { get { return S.simulationSpeed; } set { S.simulationSpeed = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }
			Settings S { get { return m_System.S; } }

			public bool enabled { get { return S.emissionEnabled; } set { S.emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return S.rateOverTime; } set { S.rateOverTime = value; } }
			// Scales min and max together.
			public float rateOverTimeMultiplier
			{
				get { return S.rateOverTime.constantMax; }
				set
				{
					S.rateOverTime = S.rateOverTime.WithMultiplier(value);
				}
			}
			// The old name of rateOverTime.
			public MinMaxCurve rate { get { return S.rateOverTime; } set { S.rateOverTime = value; } }

			public void SetBursts(Burst[] bursts) { S.bursts = bursts == null ? new Burst[0] : (Burst[])bursts.Clone(); }
		}

		/// <summary>
		/// The shape, velocity-over-lifetime and texture-sheet values, and main.prewarm, are only
		/// stored here. No emitted particle reads them, whereas Unity uses them to place, move and
		/// animate particles and to pre-run a looping system.
		/// </summary>
		public struct ShapeModule
		{
			readonly ParticleSystem m_System;
			internal ShapeModule(ParticleSystem system) { m_System = system; }
			Settings S { get { return m_System.S; } }

			public float radius { get { return S.radius; } set { S.radius = value; } }
			public float angle { get { return S.angle; } set { S.angle = value; } }
			public ParticleSystemShapeMultiModeValue arcMode { get { return S.arcMode; } set { S.arcMode = value; } }
			public MinMaxCurve arcSpeed { get { return S.arcSpeed; } set { S.arcSpeed = value; } }
			public Vector3 box { get { return S.box; } set { S.box = value; } }
		}

		public struct VelocityOverLifetimeModule
		{
			readonly ParticleSystem m_System;
			internal VelocityOverLifetimeModule(ParticleSystem system) { m_System = system; }
			Settings S { get { return m_System.S; } }

			public MinMaxCurve x { get { return S.velocityX; } set { S.velocityX = value; } }
			public MinMaxCurve y { get { return S.velocityY; } set { S.velocityY = value; } }
		}

		public struct TextureSheetAnimationModule
		{
			readonly ParticleSystem m_System;
			internal TextureSheetAnimationModule(ParticleSystem system) { m_System = system; }
			Settings S { get { return m_System.S; } }

			public int rowIndex { get { return S.rowIndex; } set { S.rowIndex = value; } }
		}
	}
}
