// Stands in for the Unity engine: scripts, coroutines and the frame loop. The console Player loads
// the scene with PlayerLoop.Load and runs it frame by frame with PlayerLoop.Step.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Component
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return PlayerLoop.Run(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return PlayerLoop.Run(this, (IEnumerator)PlayerLoop.Call(this, methodName), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in PlayerLoop.routines)
				if (c.owner == this && c.name == methodName)
					c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in PlayerLoop.routines)
				if (c.owner == this)
					c.done = true;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public static class PlayerLoop
	{
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<BoxCollider> colliders = new List<BoxCollider>();
		static bool loaded;
		static int frame;

		// Like the engine, an exception in a script is logged and the frame goes on.
		internal static object Call(MonoBehaviour behaviour, string methodName, params object[] args)
		{
			MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				return method == null ? null : method.Invoke(behaviour, args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
				return null;
			}
		}

		internal static void Added(Component component)
		{
			if (component is BoxCollider)
				colliders.Add((BoxCollider)component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour == null)
				return;
			behaviours.Add(behaviour);
			if (loaded)
				Call(behaviour, "Awake");
		}

		internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			if (Advance(c))
				routines.Add(c);
			return c;
		}

		static bool Advance(Coroutine c)
		{
			try
			{
				if (c.done || !c.routine.MoveNext())
					return false;
			}
			catch (System.Exception e)
			{
				Debug.Log(e);
				return false;
			}
			WaitForSeconds wait = c.routine.Current as WaitForSeconds;
			c.resumeAt = wait == null ? 0 : Time.time + wait.seconds;
			c.frame = frame;
			return true;
		}

		/// <summary>Calls Awake on every script of the scene built so far; later ones awake when added.</summary>
		public static void Load()
		{
			loaded = true;
			foreach (MonoBehaviour b in behaviours.ToArray())
				Call(b, "Awake");
		}

		/// <summary>One frame: Start for new scripts, Update for the active ones, then the coroutines that are due.</summary>
		public static void Step()
		{
			frame++;
			Time.time = frame * Time.deltaTime;
			behaviours.RemoveAll(b => b.Dead);
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started || !b.gameObject.activeInHierarchy)
					continue;
				b.started = true;
				IEnumerator start = Call(b, "Start") as IEnumerator;
				if (start != null)
					b.StartCoroutine(start);
			}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && !b.Dead && b.gameObject.activeInHierarchy)
					Call(b, "Update");
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done || c.owner.Dead || !c.owner.gameObject.activeInHierarchy)
					c.done = true;
				else if (c.frame < frame && Time.time + 0.0001f >= c.resumeAt)
					c.done = !Advance(c);
			}
			routines.RemoveAll(c => c.done);
			colliders.RemoveAll(c => c.Dead);
			Input.EndFrame();
		}

		/// <summary>Empties the scene and sets time, input and the random sequence back to their start.</summary>
		public static void Reset()
		{
			behaviours.Clear();
			routines.Clear();
			colliders.Clear();
			loaded = false;
			frame = 0;
			Time.time = 0;
			Input.Clear();
			Random.Seed(0);
		}
	}
}
