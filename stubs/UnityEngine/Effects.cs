// Stands in for the Unity engine's particles, animation (legacy Animation and Animator) and audio: they keep
// their state (playing, parameters, clips) and show or sound nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

	// As the engine's, a particle system comes with its renderer.
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constant, constantMin, constantMax;
			public MinMaxCurve(float constant) : this() { this.constant = constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct Burst
		{
			public float time;
			public short minCount, maxCount;
			public Burst(float time, short count) { this.time = time; minCount = maxCount = count; }
			public Burst(float time, short minCount, short maxCount) { this.time = time; this.minCount = minCount; this.maxCount = maxCount; }
		}

		public struct EmissionModule
		{
			internal ParticleSystem m_System;
			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }
			public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } }
			public int burstCount { get { return m_System.m_Bursts.Length; } }
			public void SetBursts(Burst[] bursts) { m_System.m_Bursts = (Burst[])bursts.Clone(); }
			public void SetBursts(Burst[] bursts, int size) { m_System.m_Bursts = bursts.Take(size).ToArray(); }
		}

		public struct VelocityOverLifetimeModule
		{
			internal ParticleSystem m_System;
			public bool enabled { get { return m_System.m_VelocityEnabled; } set { m_System.m_VelocityEnabled = value; } }
			public MinMaxCurve x { get { return m_System.m_Velocity[0]; } set { m_System.m_Velocity[0] = value; } }
			public MinMaxCurve y { get { return m_System.m_Velocity[1]; } set { m_System.m_Velocity[1] = value; } }
			public MinMaxCurve z { get { return m_System.m_Velocity[2]; } set { m_System.m_Velocity[2] = value; } }
		}

		internal bool m_EmissionEnabled = true, m_VelocityEnabled;
		internal MinMaxCurve m_Rate = 10f;
		internal Burst[] m_Bursts = new Burst[0];
		internal MinMaxCurve[] m_Velocity = new MinMaxCurve[3];
		bool m_Playing, m_Paused;
		float m_PlayStart;

		public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
		public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule { m_System = this }; } }
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startDelay { get; set; }
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float startRotation { get; set; }
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get { return m_EmissionEnabled; } set { m_EmissionEnabled = value; } }
		/// <summary>
		/// Always 0, as no particles are ever made here; Unity reports the live count.
		/// </summary>
		public int particleCount { get { return 0; } }
		public uint randomSeed { get; set; }
		public float time { get { return m_Playing ? Time.time - m_PlayStart : 0f; } set { m_PlayStart = Time.time - value; } }
		public bool isPlaying { get { return m_Playing && !m_Paused && (loop || Time.time - m_PlayStart < startDelay + duration); } }
		public bool isPaused { get { return m_Paused; } }
		/// <summary>
		/// Same as isPlaying here, so a paused or finished system is never alive, where Unity
		/// counts a system alive while its particles remain.
		/// </summary>
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }

		IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { if (!p.m_Paused) p.m_PlayStart = Time.time; p.m_Playing = true; p.m_Paused = false; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) p.m_Playing = p.m_Paused = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) p.m_Paused = p.m_Playing; }
		/// <summary>
		/// Clear, Emit and Simulate do nothing here; Unity removes, makes or advances particles.
		/// </summary>
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public void Simulate(float t, bool withChildren, bool restart) { }
	}

	public sealed class ParticleSystemRenderer : Renderer { public float lengthScale { get; set; } = 2f; }

	public struct Particle
	{
		public Vector3 position { get; set; }
		public Vector3 velocity { get; set; }
		public float energy { get; set; }
		public float startEnergy { get; set; }
		public float size { get; set; }
		public Color color { get; set; }
	}

	// The legacy particle emitter: it keeps its settings and the particles handed to it; none are made.
	public sealed class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float maxEmission { get; set; } = 50f;
		public Particle[] particles { get; set; } = new Particle[0];
		public int particleCount { get { return particles.Length; } }
		/// <summary>
		/// Makes no particles, so particles holds only what was last assigned to it, where the
		/// legacy emitter spawns new ones.
		/// </summary>
		public void Emit() { }
		public void Emit(int count) { }
		public void Simulate(float deltaTime) { }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }
	}

	public sealed class AnimationState
	{
		internal float m_Start;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public float length { get { return clip.length; } }
		public float time { get { return enabled ? (Time.time - m_Start) * speed : 0f; } set { m_Start = Time.time - (speed == 0f ? 0f : value / speed); } }
		public float normalizedTime { get { return length == 0f ? 0f : time / length; } set { time = value * length; } }
	}

	// The legacy animation component: a clip plays for its length (or loops) on the frame clock.
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		// In a placeholder, the missing prefab's clip of that name (a blank one) is there on demand.
		public AnimationState this[string name]
		{
			get
			{
				var state = m_States.Find(s => s.name == name);
				if (state == null && name != null && gameObject.m_Placeholder) { AddClip(new AnimationClip { name = name }, name); state = m_States.Find(s => s.name == name); }
				return state;
			}
		}
		// In a placeholder, the missing prefab's clips are there (blank): those the scripts beside it name (their constant strings).
		public IEnumerator GetEnumerator()
		{
			if (gameObject.m_Placeholder)
				foreach (var script in gameObject.m_Components.Where(c => c is MonoBehaviour))
					foreach (var f in script.GetType().GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
						if (f.IsLiteral && f.FieldType == typeof(string)) { var state = this[(string)f.GetRawConstantValue()]; }
			return m_States.ToArray().GetEnumerator();
		}
		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
		}
		public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }

		bool Playing(AnimationState s)
		{
			var mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
			return s.enabled && (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever || s.time < s.length);
		}
		public bool isPlaying { get { return m_States.Exists(Playing); } }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && Playing(s); }

		AnimationState State(string name)
		{
			var s = name == null ? (clip == null ? null : m_States.Find(x => x.clip == clip)) : this[name];
			if (s == null && name == null && clip != null) { AddClip(clip, clip.name); s = this[clip.name]; }
			return s;
		}
		public bool Play() { return Play(null, PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return Play(null, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			var s = State(animation);
			if (s == null) return false;
			foreach (var other in m_States) if (mode == PlayMode.StopAll || other.layer == s.layer) other.enabled = false;
			s.enabled = true;
			s.weight = 1f;
			s.time = 0f;
			return true;
		}
		/// <summary>
		/// Plays at once with no blend; fadeLength is ignored, where Unity fades the animation in
		/// over that time.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		/// <summary>
		/// Starts the animation at once instead of waiting for the others to finish, and returns
		/// the clip's own state, where Unity queues a copy of the state and returns that.
		/// </summary>
		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); return this[animation]; }
		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) { return PlayQueued(animation, queue, mode); }
		public void Stop() { foreach (var s in m_States) s.enabled = false; }
		public void Stop(string name) { var s = this[name]; if (s != null) s.enabled = false; }
		public void Rewind() { foreach (var s in m_States) s.time = 0f; }
		public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0f; }
		/// <summary>
		/// Does nothing, where Unity applies the current animation states to the object.
		/// </summary>
		public void Sample() { }
	}

	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal float m_NormalizedTime, m_Length;
		public int fullPathHash { get { return m_Hash; } }
		public int shortNameHash { get { return m_Hash; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return 1f; } }
		public bool loop { get { return false; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == m_Hash; }
	}


	// The Animator keeps its parameters and the state last played; no controller runs.
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		int m_State;
		float m_StateStart;
		public float speed { get; set; } = 1f;
		public bool isInitialized { get { return true; } }

		public static int StringToHash(string name)
		{
			unchecked { int h = (int)2166136261; foreach (char c in name ?? "") h = (h ^ c) * 16777619; return h; }
		}
		T Get<T>(int id) { object v; return m_Parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { m_Parameters[id] = value; }
		public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_Parameters[id] = value; }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_Parameters[id] = value; }
		/// <summary>
		/// A trigger stays set until ResetTrigger, since no controller runs to consume it as
		/// Unity's transitions do.
		/// </summary>
		public void SetTrigger(string name) { m_Parameters[StringToHash(name)] = true; }
		public void SetTrigger(int id) { m_Parameters[id] = true; }
		public void ResetTrigger(string name) { m_Parameters.Remove(StringToHash(name)); }
		public void ResetTrigger(int id) { m_Parameters.Remove(id); }
		/// <summary>
		/// Always true, where Unity checks the controller for a state with that hash.
		/// </summary>
		public bool HasState(int layerIndex, int stateID) { return true; }
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { Play(StringToHash(stateName), layer, normalizedTime); }
		/// <summary>
		/// Ignores layer and normalizedTime and starts from the current time, where Unity starts
		/// the state at the given normalized time; GetCurrentAnimatorStateInfo then reports a
		/// length of 1 and seconds since Play as the normalized time.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { m_State = stateNameHash; m_StateStart = Time.time; }
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = 0f) { Play(stateName, layer, normalizedTime); }
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = 0f) { Play(stateNameHash, layer, normalizedTime); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Hash = m_State, m_Length = 1f, m_NormalizedTime = Time.time - m_StateStart };
		}
		/// <summary>
		/// Does nothing, where Unity evaluates the Animator forward by deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
		}
	}

	// Plays nothing: a clip counts as playing for its length on the frame clock (or while it loops).
	public sealed class AudioSource : Behaviour
	{
		float m_Start = float.NegativeInfinity;
		bool m_Paused;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float panStereo { get; set; }
		public int priority { get; set; } = 128;
		public float time { get { return m_Start == float.NegativeInfinity ? 0f : Time.unscaledTime - m_Start; } set { m_Start = Time.unscaledTime - value; } }
		public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } set { if (clip != null) time = (float)value / clip.frequency; } }
		public bool isPlaying { get { return !m_Paused && clip != null && m_Start != float.NegativeInfinity && (loop || time < clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch))); } }
		public void Play() { m_Start = Time.unscaledTime; m_Paused = false; }
		/// <summary>
		/// Ignores the delay and starts at once, where Unity waits that many samples at 44.1 kHz.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { m_Start = Time.unscaledTime + delay; m_Paused = false; }
		/// <summary>
		/// Does nothing and leaves isPlaying and time alone, where Unity plays the clip alongside
		/// the source's current sound.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_Start = float.NegativeInfinity; m_Paused = false; }
		public void Pause() { m_Paused = true; }
		public void UnPause() { m_Paused = false; }
		/// <summary>
		/// Does nothing, where Unity makes a temporary object with an AudioSource at the position
		/// to play the clip.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
