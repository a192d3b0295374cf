// Stand-in for the Unity engine (UnityEngine): the player loop, time, input, log and application.
// EngineLoop is this stand-in's own face for the host: Unity's player runs the frames there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Runs the scripts' lifecycle. One frame is one fixed step of Time.fixedDeltaTime: pending
	/// Awakes, then Starts; FixedUpdate; coroutines waiting on WaitForFixedUpdate; Update;
	/// coroutines waiting on null or a due WaitForSeconds; the pending Destroys; then time advances
	/// and key-up events clear.
	/// </summary>
	public static class EngineLoop
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static TimeSpan due;
		internal static int frame, levelFrame;

		/// <summary>Frames keep to real time unless turned off (tests).</summary>
		public static bool Paced { get; set; } = true;
		internal static bool InFrame { get; private set; }
		public static IReadOnlyList<GameObject> Objects => scene;
		internal static double Now => frame * (double)Time.fixedDeltaTime;

		/// <summary>Empties the scene and starts time again.</summary>
		public static void Reset()
		{
			scene.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			Shader.shaders.Clear();
			Input.held.Clear();
			Input.released.Clear();
			frame = levelFrame = 0;
		}

		/// <summary>A scene has loaded: Time.timeSinceLevelLoad counts from here.</summary>
		public static void LoadLevel() => levelFrame = frame;

		public static void Press(KeyCode key) => Input.held.Add(key);

		public static void Release(KeyCode key)
		{
			Input.held.Remove(key);
			Input.released.Add(key);
		}

		public static void Frame()
		{
			InFrame = true;
			try
			{
				AwakeAndStart();
				CallAll("FixedUpdate");
				Resume(true);
				AwakeAndStart();
				CallAll("Update");
				Resume(false);
				foreach (var obj in pendingDestroys.ToArray())
					DestroyNow(obj);
				pendingDestroys.Clear();
			}
			finally
			{
				InFrame = false;
			}
			frame++;
			Input.released.Clear();
			if (Paced)
			{
				// After an idle spell between commands, pacing starts again from now.
				if (clock.Elapsed - due > TimeSpan.FromMilliseconds(100))
					due = clock.Elapsed;
				due += TimeSpan.FromSeconds(Time.fixedDeltaTime);
				TimeSpan wait = due - clock.Elapsed;
				if (wait > TimeSpan.Zero)
					Thread.Sleep(wait);
			}
		}

		static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

		internal static void Awake(MonoBehaviour b)
		{
			b.awoken = true;
			Call(b, "Awake");
		}

		static void AwakeAndStart()
		{
			foreach (var b in behaviours.ToArray())
			{
				if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
					Awake(b);
			}
			foreach (var b in behaviours.ToArray())
			{
				if (b.awoken && !b.started && Runs(b))
				{
					b.started = true;
					Call(b, "Start");
				}
			}
		}

		static void CallAll(string method)
		{
			foreach (var b in behaviours.ToArray())
			{
				if (b.started && Runs(b))
					Call(b, method);
			}
		}

		/// <summary>Lifecycle methods are private and found by name, base classes included.</summary>
		static void Call(MonoBehaviour b, string name)
		{
			var key = (b.GetType(), name);
			if (!methods.TryGetValue(key, out MethodInfo method))
			{
				for (Type t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = method;
			}
			try
			{
				method?.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine(owner, routine);
			Step(coroutine);
			if (!coroutine.done)
				coroutines.Add(coroutine);
			return coroutine;
		}

		/// <summary>Runs to the next yield; a yielded IEnumerator runs nested.</summary>
		static void Step(Coroutine c)
		{
			try
			{
				while (c.routines.Count > 0)
				{
					IEnumerator top = c.routines.Peek();
					if (!top.MoveNext())
					{
						c.routines.Pop();
						continue;
					}
					if (top.Current is IEnumerator nested)
					{
						c.routines.Push(nested);
						continue;
					}
					c.wait = top.Current;
					c.frame = frame;
					if (c.wait is WaitForSeconds w)
						c.due = Now + w.seconds;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
			c.done = true;
		}

		static void Resume(bool fixedStep)
		{
			foreach (var c in coroutines.ToArray())
			{
				// A behaviour's coroutines end with it, or when its object is deactivated.
				if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
				{
					coroutines.Remove(c);
					continue;
				}
				if (c.frame >= frame || (c.wait is WaitForFixedUpdate) != fixedStep)
					continue;
				if (c.wait is WaitForSeconds && Now < c.due - 1e-6)
					continue;
				Step(c);
				if (c.done)
					coroutines.Remove(c);
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!pendingDestroys.Contains(obj))
				pendingDestroys.Add(obj);
		}

		/// <summary>OnDestroy is called on the object's behaviours and on its children's.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform)
					DestroyNow(child.gameObject);
				foreach (var component in go.components.ToArray())
				{
					if (!(component is Transform))
						DestroyNow(component);
				}
				go.transform.parent = null;
				go.transform.destroyed = true;
				scene.Remove(go);
			}
			else if (obj is Component component)
			{
				if (component is MonoBehaviour b)
				{
					if (b.awoken)
						Call(b, "OnDestroy");
					behaviours.Remove(b);
				}
				component.gameObject.components.Remove(component);
			}
			obj.destroyed = true;
		}
	}

	public static class Time
	{
		public static float fixedDeltaTime => 0.02f;
		public static float deltaTime => fixedDeltaTime;
		public static float time => (float)EngineLoop.Now;
		public static float timeSinceLevelLoad => (float)((EngineLoop.frame - EngineLoop.levelFrame) * (double)fixedDeltaTime);
	}

	public enum KeyCode
	{
		Space,
		UpArrow,
		DownArrow,
		RightArrow,
		LeftArrow,
	}

	/// <summary>The host presses and releases keys (EngineLoop.Press, Release).</summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyUp(KeyCode key) => released.Contains(key);
		public static bool GetButtonUp(string buttonName) => buttonName == "Jump" && GetKeyUp(KeyCode.Space);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public static class Application
	{
		/// <summary>As in the editor: the Assets folder of the current directory.</summary>
		public static string dataPath => Directory.GetCurrentDirectory() + "/Assets";

		/// <summary>True while a frame runs: this stand-in plays only inside the host's commands.</summary>
		public static bool isPlaying => EngineLoop.InFrame;

		public static event Action quitting;

		public static void Quit() => quitting?.Invoke();
	}
}
