// A stand-in for the Unity engine, written from what the scripts call, not the engine:
// the rendering side keeps its values and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material sharedMaterial;
		[NonSerialized] bool ownMaterial;

		// The first read gives this renderer its own copy, as in Unity.
		public Material material
		{
			get
			{
				if (!ownMaterial && sharedMaterial != null)
					sharedMaterial = new Material (sharedMaterial);
				ownMaterial = true;
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter> ();
				if (filter == null || filter.sharedMesh == null)
					return new Bounds (transform.position, Vector3.zero);
				return Bounds.Of (filter.sharedMesh.vertices.Select (v => transform.TransformPoint (v)).ToArray ());
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public Material (string contents) { name = contents; }
		public Material (Material source) { name = source.name; values = new Dictionary<string, object> (source.values); }

		// An unset value reads as zero.
		T Get<T> (string property) { object v; return values.TryGetValue (property, out v) ? (T)v : default (T); }
		public void SetFloat (string property, float value) { values[property] = value; }
		public float GetFloat (string property) { return Get<float> (property); }
		public void SetColor (string property, Color value) { values[property] = value; }
		public Color GetColor (string property) { return Get<Color> (property); }
		public void SetVector (string property, Vector3 value) { values[property] = value; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		internal int version;

		public Mesh () {}
		internal Mesh (Mesh source)
		{
			name = source.name;
			verts = source.verts;
			norms = source.norms;
			triangles = source.triangles;
			bounds = source.bounds;
		}

		// The getters return copies, as in Unity.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone (); } set { verts = (Vector3[])value.Clone (); version++; } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone (); } }
		public int[] triangles = new int[0];
		public Bounds bounds { get; private set; }

		public void RecalculateBounds () { bounds = Bounds.Of (verts); }

		public void RecalculateNormals ()
		{
			norms = new Vector3[verts.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 n = Vector3.Cross (verts[triangles[i + 1]] - verts[triangles[i]], verts[triangles[i + 2]] - verts[triangles[i]]).normalized;
				for (int k = 0; k < 3; k++)
					norms[triangles[i + k]] += n;
			}
			for (int i = 0; i < norms.Length; i++)
				norms[i] = norms[i].normalized;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] bool ownMesh;

		// The first read gives this filter its own copy of the shared mesh, as in Unity.
		public Mesh mesh
		{
			get
			{
				if (!ownMesh && sharedMesh != null)
					sharedMesh = new Mesh (sharedMesh);
				ownMesh = true;
				return sharedMesh;
			}
			set { sharedMesh = value; ownMesh = true; }
		}
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect (0, 0, 1, 1);
		public float fieldOfView = 60f;
		public Color backgroundColor;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth, endWidth;
		public float time = 5f;
		public bool autodestruct;
		[NonSerialized] Vector3 lastPosition;
		[NonSerialized] float stillSince = Time.time;

		// Its points fade after time seconds: an autodestruct trail's object is destroyed, with
		// its children, once it has not moved for that long.
		internal void Fade ()
		{
			if (transform.position != lastPosition)
			{
				lastPosition = transform.position;
				stillSince = Time.time;
			}
			else if (autodestruct && Time.time - stillSince >= time)
				Destroy (gameObject);
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool loop = true;
		public float duration = 5f;
		[NonSerialized] readonly float born = Time.time;

		// A looping system plays on; one that doesn't stops when its duration has passed since it
		// entered the scene.
		public bool isPlaying { get { return loop || Time.time - born < duration; } }
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey (Color color, float time) { this.color = color; this.time = time; }
	}

	public class Gradient
	{
		public GradientColorKey[] colorKeys = new GradientColorKey[0];

		// The colour between its keys.
		public Color Evaluate (float time)
		{
			GradientColorKey[] k = colorKeys;
			if (time <= k[0].time)
				return k[0].color;
			for (int i = 1; i < k.Length; i++)
				if (time <= k[i].time)
					return Color.Lerp (k[i - 1].color, k[i].color, (time - k[i - 1].time) / (k[i].time - k[i - 1].time));
			return k[k.Length - 1].color;
		}
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe (float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		readonly Keyframe[] keys;
		public AnimationCurve (params Keyframe[] keys) { this.keys = keys; }

		// The value between its keys, flat past the ends.
		public float Evaluate (float time)
		{
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp (keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}
}
