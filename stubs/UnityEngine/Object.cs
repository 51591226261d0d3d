// A stand-in for the Unity engine, written from what the scripts call, not the engine:
// objects, their components and transforms, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>
		/// Destruction is noticed only by this bool conversion: the class defines no ==, so a
		/// destroyed object still compares unequal to null, where Unity's == treats it as null.
		/// </summary>
		public static implicit operator bool (Object o) { return !ReferenceEquals (o, null) && !Scene.IsDestroyed (o); }

		public static Object Instantiate (Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object> ();
			GameObject clone = Clone (source.transform, map).gameObject;
			clone.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component)
					CopyFields (pair.Key, pair.Value, map);
			foreach (var pair in map)
				if (pair.Value is GameObject)
					Scene.Add ((GameObject)pair.Value);
			return (Object)map[original];
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate (original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : ((Component)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			return Scene.Objects.SelectMany (o => o.components.OfType<T> ()).ToArray ();
		}

		// Takes effect at the end of the frame, with the children.
		public static void Destroy (Object obj) { Scene.Destroy (obj as GameObject ?? ((Component)obj).gameObject); }

		static Transform Clone (Transform source, Dictionary<object, object> map)
		{
			GameObject go = new GameObject (source.gameObject.name, false);
			go.tag = source.gameObject.tag;
			go.layer = source.gameObject.layer;
			map[source.gameObject] = go;
			foreach (Component c in source.gameObject.components)
				map[c] = c is Transform ? go.transform : go.Add (c.GetType ());
			Transform t = go.transform;
			t.Set (source.localPosition, source.localRotation, source.localScale);
			foreach (Transform child in source.children)
				Clone (child, map).SetParent (t);
			return t;
		}

		// Public fields of scripts and the engine components' own fields are copied, arrays and
		// lists into new ones, with references inside the cloned tree pointed at their clones.
		static void CopyFields (object from, object to, Dictionary<object, object> map)
		{
			if (from is Transform)
				return;
			bool script = from is MonoBehaviour;
			for (Type type = from.GetType (); type != typeof (Component); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || !script) && !f.IsDefined (typeof (NonSerializedAttribute), false))
						f.SetValue (to, Map (f.GetValue (from), map));
		}

		static object Map (object value, Dictionary<object, object> map)
		{
			object mapped;
			if (value == null)
				return null;
			if (value is Object)
				return map.TryGetValue (value, out mapped) ? mapped : value;
			if (value is Array)
			{
				Array source = (Array)value, copy = Array.CreateInstance (value.GetType ().GetElementType (), source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue (Map (source.GetValue (i), map), i);
				return copy;
			}
			if (value is IList && value.GetType ().IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance (value.GetType ());
				foreach (object item in (IList)value)
					list.Add (Map (item, map));
				return list;
			}
			return value;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();
		internal bool inScene;

		// Enters the scene.
		public GameObject (string name) : this (name, true) {}

		internal GameObject (string name, bool enter)
		{
			this.name = name;
			transform = (Transform)Add (typeof (Transform));
			if (enter)
				Scene.Add (this);
		}

		public Renderer renderer { get { return GetComponent<Renderer> (); } }

		public static GameObject Find (string name) { return Scene.Find (name); }

		public T AddComponent<T> () where T : Component { return (T)Add (typeof (T)); }

		public T GetComponent<T> () where T : Component
		{
			foreach (Component c in components)
				if (c is T)
					return (T)c;
			return null;
		}

		// Takes it and its children out of the scene: a prefab gets no messages and no physics,
		// Find doesn't see it, and only its clones enter the scene.
		public void MarkAsPrefab ()
		{
			foreach (Transform t in transform.GetComponentsInChildren<Transform> ())
				Scene.Remove (t.gameObject);
		}

		internal Component Add (Type type)
		{
			Component c = (Component)Activator.CreateInstance (type, true);
			c.gameObject = this;
			components.Add (c);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		/// <summary>
		/// Read-only here, where Unity's Component.tag can also be set.
		/// </summary>
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }

		// Itself and its descendants, in hierarchy order.
		public T[] GetComponentsInChildren<T> () where T : Component
		{
			var found = new List<T> ();
			Collect (transform, found);
			return found.ToArray ();
		}

		static void Collect<T> (Transform t, List<T> found) where T : Component
		{
			found.AddRange (t.gameObject.components.OfType<T> ());
			foreach (Transform child in t.children)
				Collect (child, found);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
	}

	public class Behaviour : Component {}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;
	}

	public class Transform : Component
	{
		Vector3 localPos, scale = Vector3.one;
		Quaternion localRot = Quaternion.identity;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();
		static int changes;
		int version;

		// Grows whenever this transform or one of its parents moves, so world-space caches know
		// when to refresh.
		internal int Stamp { get { return parentTransform == null ? version : Math.Max (version, parentTransform.Stamp); } }

		void Moved ()
		{
			version = ++changes;
			Physics.moved.Add (this);
		}

		internal void Set (Vector3 p, Quaternion r, Vector3 s) { localPos = p; localRot = r; scale = s; Moved (); }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; Moved (); } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; Moved (); } }
		public Vector3 localScale { get { return scale; } set { scale = value; Moved (); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint (localPos); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint (value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse (parentTransform.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation (value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation (Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		// Keeps the world pose.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// Only world position and rotation are restored; localScale stays as it was, where
				// Unity also adjusts it to keep the world scale.
				Vector3 p = position;
				Quaternion r = rotation;
				SetParent (value);
				position = p;
				rotation = r;
			}
		}

		internal void SetParent (Transform p)
		{
			if (parentTransform != null)
				parentTransform.children.Remove (this);
			parentTransform = p;
			if (p != null)
				p.children.Add (this);
			Moved ();
		}

		public Transform GetChild (int index) { return children[index]; }

		public Vector3 TransformPoint (Vector3 p)
		{
			Vector3 local = localPos + localRot * Vector3.Scale (scale, p);
			return parentTransform == null ? local : parentTransform.TransformPoint (local);
		}

		internal Vector3 InverseTransformPoint (Vector3 p)
		{
			if (parentTransform != null)
				p = parentTransform.InverseTransformPoint (p);
			p = Quaternion.Inverse (localRot) * (p - localPos);
			return new Vector3 (p.x / scale.x, p.y / scale.y, p.z / scale.z);
		}

		public void RotateAround (Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis (angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		// About the local axis.
		public void Rotate (Vector3 axis, float angle) { localRotation = localRot * Quaternion.AngleAxis (angle, axis); }
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute (float min, float max) {} }

	[AttributeUsage (AttributeTargets.Field)]
	public class HideInInspectorAttribute : Attribute {}

	[AttributeUsage (AttributeTargets.Class)]
	public class ExecuteInEditModeAttribute : Attribute {}
}
