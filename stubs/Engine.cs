// Stands in for the Unity engine (namespace UnityEngine): the frame loop, coroutines, time, input,
// levels, logs and labels. The host calls Engine.Frame once a frame with the keys held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> s_objects = new();
		internal static List<(GameObject go, float at)> s_doomed = new();
		private static List<Coroutine> s_routines = new();
		private static int s_frame;
		private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// Sets a field by name, as the engine does with [SerializeField] fields when it loads a scene.
		public static void Set(Object target, string field, object value) => target.GetType().GetField(field, Any).SetValue(target, value);

		public static void Reset() {
			s_objects.Clear();
			s_doomed.Clear();
			s_routines.Clear();
			Time.time = 0;
			Input.s_held.Clear();
			Application.loadedLevelName = GUI.label = null;
			Random.s_rng = new(1);
		}

		/// <summary>
		/// Awake waits for the next Frame call after a component is added, whereas Unity runs it
		/// inside AddComponent when the object is active.
		/// </summary>
		public static void Frame(params KeyCode[] held) {
			Input.s_before = Input.s_held;
			Input.s_held = new(held);
			Each(c => !c.m_awoken, c => { c.m_awoken = true; Call(c, "Awake"); }, false);
			Each(c => c.m_awoken && !c.m_started, c => { c.m_started = true; Call(c, "Start"); }, true);
			Each(c => c.m_started, c => Call(c, "Update"), true);
			foreach(var r in s_routines.ToArray())
				if(r.m_frame < s_frame && !r.m_done && r.Ready)
					r.Step();
			s_routines.RemoveAll(r => r.m_done);
			Each(c => c.m_started, c => Call(c, "OnGUI"), true);
			foreach(var d in s_doomed.Where(d => d.at <= Time.time).ToArray()) {
				s_objects.Remove(d.go);
				s_doomed.Remove(d);
			}
			Time.time += Time.deltaTime;
			s_frame++;
		}

		// Each component's object is checked when its turn comes, since an earlier call may put it to sleep.
		private static void Each(Func<MonoBehaviour, bool> due, Action<MonoBehaviour> act, bool enabledOnly) {
			foreach(var c in s_objects.SelectMany(o => o.m_components).OfType<MonoBehaviour>().ToArray())
				if(c.gameObject.active && (c.enabled || !enabledOnly) && due(c))
					act(c);
		}

		internal static void Call(Component c, string method, params object[] args) =>
			c.GetType().GetMethod(method, Any)?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);

		internal static Coroutine Start(IEnumerator routine) {
			var r = new Coroutine { m_routine = routine, m_frame = s_frame };
			r.Step();
			s_routines.Add(r);
			return r;
		}
	}

	public class Coroutine {
		internal IEnumerator m_routine;
		internal int m_frame;
		internal bool m_done;
		internal void Step() => m_done = !m_routine.MoveNext();
		internal bool Ready => m_routine.Current switch {
			WaitForSeconds w => Time.time >= w.m_until,
			Coroutine c => c.m_done,
			_ => true,
		};
	}

	public class WaitForSeconds {
		internal float m_until;
		public WaitForSeconds(float seconds) { m_until = Time.time + seconds; }
	}

	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// Every frame here lasts a fixed 0.05 s; Unity's deltaTime is the measured length of the
		/// last frame.
		/// </summary>
		public static float deltaTime => 0.05f;
	}

	public enum KeyCode { Space, W, UpArrow, Mouse0 }

	public static class Input {
		internal static HashSet<KeyCode> s_held = new(), s_before = new();
		public static bool GetKey(KeyCode key) => s_held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_held.Contains(key) && !s_before.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
	}

	public static class Application {
		public static string loadedLevelName;
		/// <summary>
		/// This only records and prints the name; unlike Unity, it loads no scene and the current
		/// objects stay.
		/// </summary>
		public static void LoadLevel(string name) {
			loadedLevelName = name;
			Console.WriteLine("Level " + name);
		}
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}

	public static class GUI {
		public static string label;
		public static void Label(Rect position, string text) => label = text;
	}
}
