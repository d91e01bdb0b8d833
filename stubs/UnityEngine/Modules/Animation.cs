// Stand-in for Unity's engine API (not the engine): animators and clips; parameters and requested states are kept, nothing animates and no events fire.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

	public enum AnimatorCullingMode { AlwaysAnimate = 0 }

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public partial class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
	}

	public partial class Avatar : Object { }

	public partial class AnimationClip : Object
	{
		public float length { get; set; }
		public bool isLooping { get; set; }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; set; }
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; set; }
		public int shortNameHash { get; set; }
		public float normalizedTime { get; set; }
		public bool loop { get; set; }
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == fullPathHash || h == shortNameHash; }
		// Tags are set in the controller's data, which is not here.
		public bool IsTag(string tag) { return false; }
	}

	public struct AnimatorTransitionInfo
	{
		public int userNameHash { get; set; }
	}

	public partial class RuntimeAnimatorController : Object
	{
		// The controller's clips come from engine data that is not here.
		public virtual AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
	}

	public partial class AnimatorOverrideController : RuntimeAnimatorController
	{
		Dictionary<AnimationClip, AnimationClip> map;
		object mapOwner;

		// A copy made by Instantiate gets its own overrides on first use.
		Dictionary<AnimationClip, AnimationClip> overrides
		{
			get
			{
				if (mapOwner != this) { map = map == null ? new Dictionary<AnimationClip, AnimationClip>() : new Dictionary<AnimationClip, AnimationClip>(map); mapOwner = this; }
				return map;
			}
		}

		public AnimatorOverrideController() { }
		public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public AnimationClip this[AnimationClip original]
		{
			get { return original != null && overrides.TryGetValue(original, out AnimationClip c) && c != null ? c : original; }
			set { if (original != null) overrides[original] = value; }
		}

		// By the name of one of the controller's clips: its override, else the clip; null if the controller has none so named.
		public AnimationClip this[string name]
		{
			get
			{
				AnimationClip original = Original(name);
				return original != null ? this[original] : null;
			}
			set
			{
				AnimationClip original = Original(name);
				if (original != null) this[original] = value;
			}
		}

		AnimationClip Original(string name)
		{
			if (runtimeAnimatorController == null) return null;
			foreach (AnimationClip c in runtimeAnimatorController.animationClips)
				if (c != null && c.name == name) return c;
			return null;
		}

		public override AnimationClip[] animationClips
		{
			get
			{
				AnimationClip[] clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0];
				for (int i = 0; i < clips.Length; i++) clips[i] = this[clips[i]];
				return clips;
			}
		}

		public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
		{
			foreach (var pair in overrides) this[pair.Key] = pair.Value;
		}
	}

	public abstract partial class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public partial class Animator : Behaviour
	{
		// A layer's current state and its clock. With no clip data every state is motionless, and the
		// engine gives a motionless state a length of one second, so its normalized time runs with time.
		class Layer
		{
			public float weight;
			public int stateHash;
			public float startNormalized;
			public float startTime;
		}

		// The running state; a copy made by Instantiate starts afresh, as the engine's does.
		class State
		{
			public object owner;
			public readonly Dictionary<string, AnimatorControllerParameterType> paramTypes = new Dictionary<string, AnimatorControllerParameterType>();
			public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
			public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
			public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
			public readonly List<Layer> layers = new List<Layer>();
		}

		State state;
		State S { get { if (state == null || state.owner != this) state = new State { owner = this }; return state; } }
		Dictionary<string, AnimatorControllerParameterType> paramTypes { get { return S.paramTypes; } }
		Dictionary<int, float> floats { get { return S.floats; } }
		Dictionary<int, int> ints { get { return S.ints; } }
		Dictionary<int, bool> bools { get { return S.bools; } }
		List<Layer> layers { get { return S.layers; } }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
		float playSpeed = 1f;
		public float speed
		{
			get { return playSpeed; }
			set { Rebase(0f); playSpeed = value; }
		}
		public bool applyRootMotion { get; set; }
		AnimatorUpdateMode mode;
		public AnimatorUpdateMode updateMode
		{
			get { return mode; }
			set
			{
				foreach (Layer l in layers) l.startNormalized = NormalizedTime(l);
				mode = value;
				foreach (Layer l in layers) l.startTime = Now;
			}
		}
		public AnimatorCullingMode cullingMode { get; set; }
		public bool keepAnimatorControllerStateOnDisable { get; set; }
		public bool isInitialized { get { return runtimeAnimatorController != null; } }
		/// <summary>
		/// Counts the layers asked for so far, and at least one, rather than the controller's own
		/// layers as Unity does; with no controller it is zero.
		/// </summary>
		public int layerCount { get { return runtimeAnimatorController == null ? 0 : Mathf.Max(1, layers.Count); } }

		// Unity names states and parameters by the CRC-32 of their name.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		// The engine loop steps a fixed time per frame, so frames give the unscaled time.
		float Now { get { return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.frameCount * Time.unscaledDeltaTime : Time.time; } }

		float NormalizedTime(Layer l) { return l.startNormalized + (Now - l.startTime) * playSpeed; }

		void Rebase(float advance)
		{
			foreach (Layer l in layers)
			{
				l.startNormalized = NormalizedTime(l) + advance * playSpeed;
				l.startTime = Now;
			}
		}

		// A layer not yet asked for has been in its default state since the first question.
		Layer GetLayer(int index)
		{
			// A negative layer, such as Play's default of -1, means layer 0 here, whereas Unity
			// plays the first layer that holds the named state.
			if (index < 0) index = 0;
			while (layers.Count <= index) layers.Add(new Layer { weight = layers.Count == 0 ? 1f : 0f, startTime = Now });
			return layers[index];
		}

		void Note(string name, AnimatorControllerParameterType type)
		{
			if (name != null) paramTypes[name] = type;
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				var list = new List<AnimatorControllerParameter>();
				foreach (var p in paramTypes) list.Add(new AnimatorControllerParameter { name = p.Key, type = p.Value });
				return list.ToArray();
			}
		}

		/// <summary>
		/// A name not seen before becomes a parameter here and is then listed by parameters,
		/// whereas Unity sets only the parameters its controller defines and warns on any other
		/// name.
		/// </summary>
		public void SetFloat(string name, float value) { Note(name, AnimatorControllerParameterType.Float); floats[StringToHash(name)] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(StringToHash(name), out float v) ? v : 0f; }

		public void SetInteger(string name, int value) { Note(name, AnimatorControllerParameterType.Int); ints[StringToHash(name)] = value; }
		public int GetInteger(string name) { return ints.TryGetValue(StringToHash(name), out int v) ? v : 0; }

		public void SetBool(string name, bool value) { Note(name, AnimatorControllerParameterType.Bool); bools[StringToHash(name)] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(StringToHash(name), out bool v) && v; }

		// A trigger stays set until a transition would consume it; none runs here.
		public void SetTrigger(string name) { Note(name, AnimatorControllerParameterType.Trigger); bools[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { Note(name, AnimatorControllerParameterType.Trigger); bools[StringToHash(name)] = false; }

		public void SetLayerWeight(int layerIndex, float weight) { GetLayer(layerIndex).weight = weight; }
		// Layer names live in the controller's data, which is not here.
		public int GetLayerIndex(string layerName) { return -1; }
		/// <summary>
		/// Always false here, whereas Unity reports whether the layer holds a state with that hash.
		/// </summary>
		public bool HasState(int layerIndex, int stateID) { return false; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Layer l = GetLayer(layer);
			if (l.stateHash != stateNameHash || !float.IsNegativeInfinity(normalizedTime))
			{
				l.startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
				l.startTime = Now;
			}
			l.stateHash = stateNameHash;
		}
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, fixedTime);
		}
		/// <summary>
		/// The state switches at once and the transition duration is ignored, whereas Unity blends
		/// over that duration and reports a transition in the meantime.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, normalizedTimeOffset);
		}
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
		{
			Play(StringToHash(stateName), layer, fixedTimeOffset);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Layer l = GetLayer(layerIndex);
			// Both hashes come from the bare name given to Play, so IsName matches only that bare
			// name, whereas in Unity the full path hash is of the layer-qualified path.
			return new AnimatorStateInfo { fullPathHash = l.stateHash, shortNameHash = l.stateHash, normalizedTime = NormalizedTime(l) };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }
		/// <summary>
		/// Empty here, whereas Unity lists the clips of the layer's current state.
		/// </summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
		public bool IsInTransition(int layerIndex) { return false; }
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return default(AnimatorTransitionInfo); }

		public void Rebind() { }
		public void Update(float deltaTime) { Rebase(deltaTime); }
		public void StartPlayback() { }
		public void StopPlayback() { }
	}
}
