// Stand-in for Unity's engine API (not the engine): MonoBehaviour messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		// The parameterless method of that name, public or private, on this class or the nearest base class declaring it.
		static MethodInfo FindMessage(Type type, string name)
		{
			if (messages.TryGetValue((type, name), out MethodInfo found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return messages[(type, name)] = found;
		}

		// Calls a message as Unity does: a missing method is fine, an exception is logged, an IEnumerator result runs as a coroutine.
		internal void EngineSend(string message)
		{
			MethodInfo m = FindMessage(GetType(), message);
			if (m == null)
				return;
			try
			{
				if (m.Invoke(this, null) is IEnumerator routine)
					StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal override void EngineActivate()
		{
			if (!awoken)
			{
				awoken = true;
				EngineSend("Awake");
			}
			if (isActiveAndEnabled && !destroyed)
				EngineSend("OnEnable");
		}

		internal override void EngineDeactivate()
		{
			if (enabled)
				EngineSend("OnDisable");
			StopAllCoroutines();
		}

		internal override void EngineEnabledChanged() => EngineSend(enabled ? "OnEnable" : "OnDisable");

		internal override void EngineDestroyComponent(bool wasActive)
		{
			if (wasActive && enabled)
				EngineSend("OnDisable");
			if (awoken)
				EngineSend("OnDestroy");
			StopAllCoroutines();
			destroyed = true;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			EngineLoop.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
				routine.done = true;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineLoop.coroutines)
				if (c.owner == this && c.routine == routine)
					c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineLoop.coroutines)
				if (c.owner == this)
					c.done = true;
		}
	}

	public partial class YieldInstruction { }

	public sealed partial class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object wait;
		int yieldFrame;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		// Resumes the routine if what it last yielded is satisfied at this point of the frame.
		internal void Tick(EngineLoop.Phase phase)
		{
			if (done || owner.destroyed)
			{
				done = true;
				return;
			}
			bool ready = wait switch
			{
				WaitForFixedUpdate _ => phase == EngineLoop.Phase.FixedUpdate,
				WaitForEndOfFrame _ => phase == EngineLoop.Phase.EndOfFrame,
				_ when phase != EngineLoop.Phase.Update || Time.frameCount <= yieldFrame => false,
				WaitForSeconds _ => Time.time >= resumeAt,
				WaitForSecondsRealtime _ => Time.unscaledTime >= resumeAt,
				Coroutine c => c.done,
				AsyncOperation op => op.isDone,
				_ => true,
			};
			if (ready)
				Advance();
		}

		// Runs the innermost enumerator to its next yield; a yielded IEnumerator runs nested, straight away.
		internal void Advance()
		{
			while (!done && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				wait = top.Current;
				yieldFrame = Time.frameCount;
				if (wait is WaitForSeconds s)
					resumeAt = Time.time + s.seconds;
				else if (wait is WaitForSecondsRealtime r)
					resumeAt = Time.unscaledTime + r.seconds;
				return;
			}
			done = true;
		}
	}

	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public partial class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSecondsRealtime(float time) { seconds = time; }
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction { }

	public sealed partial class WaitForFixedUpdate : YieldInstruction { }

	// A background load or unload; the engine loop moves it on at the end of each frame.
	public partial class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
