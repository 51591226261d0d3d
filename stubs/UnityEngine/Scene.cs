// A stand-in for the Unity engine, written from what the scripts call, not the engine:
// the scene, the frame loop that sends the scripts their messages, time, input and the like.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Scene
	{
		static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly HashSet<GameObject> doomed = new HashSet<GameObject> ();
		static readonly HashSet<GameObject> destroyed = new HashSet<GameObject> ();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo> ();

		internal static IEnumerable<GameObject> Objects { get { return objects; } }

		// Empties the scene and resets the clock and the input, for a new game.
		public static void Clear ()
		{
			foreach (GameObject go in objects)
				go.inScene = false;
			objects.Clear ();
			doomed.Clear ();
			destroyed.Clear ();
			Physics.Clear ();
			Time.time = 0;
			Input.ResetInputAxes ();
			Application.quitRequested = false;
		}

		internal static void Add (GameObject go)
		{
			if (!go.inScene)
				objects.Add (go);
			go.inScene = true;
		}

		internal static void Remove (GameObject go)
		{
			if (go.inScene)
				objects.Remove (go);
			go.inScene = false;
		}

		internal static bool IsDestroyed (Object o)
		{
			GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
			return go != null && destroyed.Contains (go);
		}

		internal static GameObject Find (string name) { return objects.FirstOrDefault (o => o.name == name); }

		internal static void Destroy (GameObject go)
		{
			foreach (Transform t in go.transform.GetComponentsInChildren<Transform> ())
				doomed.Add (t.gameObject);
		}

		// Runs one frame: Start on each behaviour not yet started, FixedUpdate and the physics step,
		// Update, LateUpdate, the trails' fading, then the destroyed objects leave.
		public static void RunFrame (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Debug.lines.Clear ();
			List<MonoBehaviour> waiting;
			while ((waiting = Behaviours ().Where (b => !b.started).ToList ()).Count > 0)
				foreach (MonoBehaviour b in waiting)
				{
					b.started = true;
					Call (b, "Start");
				}
			// FixedUpdate runs exactly once per frame with the frame's deltaTime, unlike Unity,
			// which calls it at steps of Time.fixedDeltaTime, zero or several times a frame.
			foreach (MonoBehaviour b in Behaviours ().ToList ())
				Call (b, "FixedUpdate");
			Physics.Step (deltaTime);
			foreach (MonoBehaviour b in Behaviours ().ToList ())
				Call (b, "Update");
			foreach (MonoBehaviour b in Behaviours ().ToList ())
				Call (b, "LateUpdate");
			foreach (TrailRenderer trail in objects.SelectMany (o => o.components.OfType<TrailRenderer> ()))
				trail.Fade ();
			foreach (GameObject go in doomed)
			{
				Remove (go);
				destroyed.Add (go);
				if (go.transform.parent != null && !doomed.Contains (go.transform.parent.gameObject))
					go.transform.SetParent (null);
			}
			doomed.Clear ();
			Input.EndFrame ();
		}

		static IEnumerable<MonoBehaviour> Behaviours () { return objects.SelectMany (o => o.components.OfType<MonoBehaviour> ()); }

		// Sends a message, found by name, to every script on the object.
		internal static void Send (GameObject go, string message, object argument)
		{
			if (go.inScene)
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour> ().ToList ())
					Call (b, message, argument);
		}

		static void Call (MonoBehaviour b, string message, params object[] arguments)
		{
			var key = Tuple.Create (b.GetType (), message);
			MethodInfo m;
			if (!methods.TryGetValue (key, out m))
				methods[key] = m = b.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null)
			{
				try
				{
					m.Invoke (b, m.GetParameters ().Length == 0 ? null : arguments);
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				}
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
	}

	public enum KeyCode { Return, Escape, Space, A, D, E, Q, S, W, X, Z, LeftShift }

	public static class Input
	{
		static readonly HashSet<object> held = new HashSet<object> (), before = new HashSet<object> ();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();

		// The host's side: the keys and buttons held and the axis values.
		public static void SetKey (KeyCode key) { held.Add (key); }
		public static void SetButton (string button) { held.Add (button); }
		public static void SetAxis (string axis, float value) { axes[axis] = value; }

		/// <summary>
		/// The keys and axes stay cleared until the host sets them again, unlike Unity, where the
		/// reset lasts one frame.
		/// </summary>
		public static void ResetInputAxes ()
		{
			held.Clear ();
			axes.Clear ();
		}

		internal static void EndFrame ()
		{
			before.Clear ();
			before.UnionWith (held);
		}

		public static bool GetKey (KeyCode key) { return held.Contains (key); }
		public static bool GetKeyDown (KeyCode key) { return held.Contains (key) && !before.Contains (key); }
		public static bool GetButton (string button) { return held.Contains (button); }
		public static bool GetButtonDown (string button) { return held.Contains (button) && !before.Contains (button); }
		public static float GetAxis (string axis) { float v; return axes.TryGetValue (axis, out v) ? v : 0f; }
		/// <summary>
		/// Gives the same value as GetAxis, unlike Unity, where GetAxis smooths key-driven axes and
		/// GetAxisRaw does not.
		/// </summary>
		public static float GetAxisRaw (string axis) { return GetAxis (axis); }
	}

	public static class Application
	{
		public static bool quitRequested { get; internal set; }
		/// <summary>
		/// Only records the request, unlike Unity, where Quit closes the running player.
		/// </summary>
		public static void Quit () { quitRequested = true; }
	}

	public static class Screen
	{
		public static bool lockCursor { get; set; }
	}

	public static class RenderSettings
	{
		public static Color fogColor { get; set; }
	}

	public static class Debug
	{
		// There is no scene view to draw in: the lines of the current frame are kept.
		public static readonly List<Tuple<Vector3, Vector3, Color>> lines = new List<Tuple<Vector3, Vector3, Color>> ();

		public static void DrawLine (Vector3 start, Vector3 end) { DrawLine (start, end, Color.white); }
		public static void DrawLine (Vector3 start, Vector3 end, Color color) { lines.Add (Tuple.Create (start, end, color)); }
	}
}
