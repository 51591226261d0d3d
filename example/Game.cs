// The start: it does the host's part of the Unity engine. It builds the scene that the scripts
// expect, with placeholder art (plain meshes, silent clips, plain materials), then runs frames of
// 1/30 s on the stand-in, holding the keys, buttons and axes read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Game
{
	/// <summary>
	/// Run advances every frame by this amount and Build makes it the fixed timestep too, so a line
	/// asking for 30 frames moves Time.time forward by about one second.
	/// </summary>
	public const float FrameTime = 1f / 30f;
	/// <summary>
	/// Build adds each of these names as a clip on each player's Animation, and Status reports the
	/// first name in this order that is playing, so the order decides which name is shown when
	/// several play at once.
	/// </summary>
	static readonly string[] Clips = { "Anim_Idle", "Anim_Walk", "Anim_Run", "Anim_Fall", "Anim_JumpStart", "Anim_DriveForward", "Anim_DriveLeft", "Anim_DriveRight", "Anim_DrivePassenger" };
	/// <summary>
	/// Build looks up each name as a public field of Sound by reflection, so every name here must
	/// match such a field, or GetField returns null and SetValue throws.
	/// </summary>
	static readonly string[] Effects = { "DoorOpen", "DoorClose", "Demarrage", "Beltclick", "ImpactCar", "Klaxon", "Thunder" };

	/// <summary>
	/// Each non-blank line is one call to Run, answered with one status line; reading stops at end
	/// of input or once the game has asked to quit.
	/// </summary>
	public static void Main ()
	{
		// The seed comes from the tick count, so random choices differ from one run to the next.
		Build (Environment.TickCount);
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine ()) != null)
			if (line.Trim () != "")
				Console.WriteLine (Run (line));
	}

	// Placeholder art: an 11 × 11 plane over ±half, facing up, and boxes.
	public static Mesh Plane (float half)
	{
		// Vertex (i, k) gets index i * 11 + k, and its x and z step by half / 5; with half = 5
		// they run over -5, -4 … 5, a 10 × 10 grid of 121 points.
		var vertices = new List<Vector3> ();
		var triangles = new List<int> ();
		for (int i = 0; i < 11; i++)
			for (int k = 0; k < 11; k++)
			{
				vertices.Add (new Vector3 (-half + i * half / 5, 0, -half + k * half / 5));
				// Only the first 10 points of each row and column start a cell, because the last
				// ones have no neighbour beyond them; each cell is two triangles through k, k + 1,
				// k + 12 and k + 11 offsets from its corner.
				if (i < 10 && k < 10)
					triangles.AddRange (new[] { i * 11 + k, i * 11 + k + 1, i * 11 + k + 12, i * 11 + k, i * 11 + k + 12, i * 11 + k + 11 });
			}
		return Finish (vertices, triangles);
	}

	public static Mesh Box (Vector3 size, Vector3 centre)
	{
		var vertices = new List<Vector3> ();
		var triangles = new List<int> ();
		Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
		for (int f = 0; f < 6; f++)
		{
			// Faces 0 to 2 look along +x, +y, +z and faces 3 to 5 along the negatives; u is the
			// next axis and v is u × n, so u, v and n span the face.
			Vector3 n = axes[f % 3] * (f < 3 ? 1 : -1), u = axes[(f + 1) % 3], v = Vector3.Cross (u, n);
			// c is taken before the face's four vertices are added, so the two triangles index
			// exactly those four; each face has its own corners, 24 vertices in all.
			int c = vertices.Count;
			triangles.AddRange (new[] { c, c + 1, c + 2, c, c + 2, c + 3 });
			// Example: f = 0, n = right, u = up, v = (0, 0, -1); the corner -u - v gives (n +
			// corner) / 2 = (0.5, -0.5, 0.5), scaled by size (1, 2, 1) and moved by centre up,
			// that is (0.5, 0, 0.5), so Box (1, 2, 1) around up stands on its origin from y = 0 to
			// 2.
			foreach (Vector3 corner in new[] { -u - v, -u + v, u + v, u - v })
				vertices.Add (centre + Vector3.Scale ((n + corner) / 2, size));
		}
		return Finish (vertices, triangles);
	}

	static Mesh Finish (List<Vector3> vertices, List<int> triangles)
	{
		// Normals and bounds are computed only after both arrays are set, since they depend on the
		// whole shape.
		Mesh mesh = new Mesh { vertices = vertices.ToArray (), triangles = triangles.ToArray () };
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();
		return mesh;
	}

	static GameObject Node (string name, Transform parent, Vector3 position = default (Vector3))
	{
		GameObject go = new GameObject (name);
		// The parent is set before the local position because setting parent keeps the world pose;
		// the position given is then taken relative to that parent.
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}

	static GameObject Prefab (GameObject go)
	{
		// Returns the same object so the call can be chained; from here on only its clones take
		// part in the scene.
		go.MarkAsPrefab ();
		return go;
	}

	static Renderer Paint (GameObject go, string material)
	{
		Renderer renderer = go.AddComponent<Renderer> ();
		// Each call makes its own material, named after the argument, so no two objects share one.
		renderer.material = new Material (material);
		return renderer;
	}

	static MeshCollider Solid (GameObject go, Mesh mesh, bool trigger = false)
	{
		MeshCollider collider = go.AddComponent<MeshCollider> ();
		collider.sharedMesh = mesh;
		collider.isTrigger = trigger;
		return collider;
	}

	static MeshFilter Shape (GameObject go, Mesh mesh)
	{
		MeshFilter filter = go.AddComponent<MeshFilter> ();
		filter.sharedMesh = mesh;
		return filter;
	}

	static AudioSource Speaker (GameObject go, AudioClip clip)
	{
		AudioSource source = go.AddComponent<AudioSource> ();
		source.clip = clip;
		return source;
	}

	/// <summary>
	/// Mono clip at 44100 samples per second; 0.5 s gives 22050 samples, and the product is
	/// truncated to a whole number.
	/// </summary>
	static AudioClip Clip (string name, float seconds) { return AudioClip.Create (name, (int)(seconds * 44100), 1, 44100, false, false); }

	static AnimationCurve Curve (float from, float to) { return new AnimationCurve (new Keyframe (0, from), new Keyframe (1, to)); }

	/// <summary>
	/// Keys are spread evenly over 0 to 1 at i / (n - 1); three colours sit at 0, 0.5 and 1, four
	/// at 0, 1/3, 2/3 and 1.
	/// </summary>
	static Gradient Colors (params Color[] colors)
	{
		return new Gradient { colorKeys = colors.Select ((c, i) => new GradientColorKey (c, i / (colors.Length - 1f))).ToArray () };
	}

	static TextMesh Text (string name, Transform parent, Vector3 position)
	{
		GameObject go = Node (name, parent, position);
		// The Renderer is added before the TextMesh, and only the TextMesh is handed back.
		go.AddComponent<Renderer> ();
		return go.AddComponent<TextMesh> ();
	}

	static Transform Shadow (string name)
	{
		GameObject go = Node (name, null);
		// Plane (0.1f) is a flat square 0.2 wide, painted with a material of the same name, then
		// kept out of the scene as a prefab.
		Shape (go, Plane (0.1f));
		Paint (go, name);
		return Prefab (go).transform;
	}

	// The scene, as the scripts read it.
	public static void Build (int seed)
	{
		// Everything is rebuilt from an empty scene, and the seed makes the random sequence repeat
		// for the same value.
		Scene.Clear ();
		// The physics steps once a frame, so the fixed timestep is the frame's.
		Time.fixedDeltaTime = FrameTime;
		UnityEngine.Random.seed = seed;
		// The static Sound.Manager is emptied before the Sound component below is added.
		Sound.Manager = null;

		// The lightning prefabs nest: Sparks is held by the Trace prefab's script, Trace by
		// Eclair's, and Eclair by the manager on the controller, so each is built before the one
		// that refers to it.
		GameObject sparks = Node ("Sparks", null);
		ParticleSystem burst = sparks.AddComponent<ParticleSystem> ();
		burst.loop = false;
		burst.duration = 0.5f;
		sparks.AddComponent<CleanParticle> ();
		GameObject trace = Node ("Trace", null);
		trace.AddComponent<Script_TraceEclair> ().prefabeParticulesFoudre = Prefab (sparks);
		TrailRenderer trail = trace.AddComponent<TrailRenderer> ();
		trail.time = 0.5f;
		trail.autodestruct = true;
		GameObject eclair = Node ("Eclair", null);
		eclair.AddComponent<Script_Eclair> ().traceur = Prefab (trace);

		GameObject soundPrefab = Node ("SoundPrefab", null);
		// The sound prefab's speaker starts with no clip.
		Speaker (soundPrefab, null);
		soundPrefab.AddComponent<Script_SoundEffect> ();

		GameObject grass = Node ("Grass", null);
		GameObject blade = Node ("Blade", grass.transform);
		// The blade is the same 1 × 2 × 1 box as below, standing on the grass object's origin.
		Shape (blade, Box (new Vector3 (1, 2, 1), Vector3.up));
		Paint (blade, "Grass");

		// Controller
		GameObject controllerObject = Node ("Controller", null);
		Script_Controller controller = controllerObject.AddComponent<Script_Controller> ();
		controller.GameStarted = false;
		controller.Grass = Prefab (grass).transform;
		// A tall box from y = 0 to 2 and a flat 2 × 1 × 2 one from y = 0 to 1, paired by index
		// with the two materials below.
		controller.meshes = new[] { Box (new Vector3 (1, 2, 1), Vector3.up), Box (new Vector3 (2, 1, 2), Vector3.up / 2) };
		controller.mats = new[] { new Material ("Plant1"), new Material ("Plant2") };
		controller.PlantePopCurve = Curve (1, 0);
		controller.PlanteDieCurve = Curve (0, 1);
		// Four keys at 0, 1/3, 2/3 and 1, with the first and last colour equal, so the gradient
		// ends where it began; the sky gradients below do the same with three keys.
		controller.DayAmbient = Colors (new Color (1, 0.9f, 0.8f), new Color (1, 0.6f, 0.4f), new Color (0.2f, 0.2f, 0.4f), new Color (1, 0.9f, 0.8f));
		controller.SkyCurve = Colors (new Color (0.5f, 0.7f, 1), new Color (1, 0.5f, 0.7f), new Color (0.5f, 0.7f, 1));
		controller.Fog = Colors (Color.white, Color.black);
		controller.SkyColor = Colors (new Color (0.6f, 0.8f, 1), new Color (0.1f, 0.1f, 0.3f), new Color (0.6f, 0.8f, 1));
		controller.GlitchCurve = Curve (0, 1);
		controller.Cliff = new Material ("Cliff");
		controller.GlitchMat = new Material ("Glitch");
		controller.skydome = new Material ("Skydome");
		controller.environment = new Material ("Environment");
		controller.props = new[] { new Material ("Prop1"), new Material ("Prop2") };
		controller.Splice = Node ("Splice", null).transform;
		// Paint returns the renderer, whose transform is what the controller keeps.
		controller.Title = Paint (Node ("Title", null, new Vector3 (0, 0.3f, 0)), "Title").transform;
		controller.LeftArrow = Paint (Node ("LeftArrow", null, new Vector3 (-0.5f, 0, 0)), "LeftArrow").transform;
		controller.RightArrow = Paint (Node ("RightArrow", null, new Vector3 (0.5f, 0, 0)), "RightArrow").transform;
		controller.Duo = Paint (Node ("Duo", null, new Vector3 (0.3f, 0, 0)), "Duo").transform;
		controller.Solo = Paint (Node ("Solo", null, new Vector3 (-0.3f, 0, 0)), "Solo").transform;
		controller.PressStart = Paint (Node ("PressStart", null, new Vector3 (0, -0.3f, 0)), "PressStart").transform;
		controllerObject.AddComponent<Script_EclairsManager> ().prefabEclair = Prefab (eclair);
		Sound sound = controllerObject.AddComponent<Sound> ();
		sound.SoundPrefab = Prefab (soundPrefab).transform;
		foreach (string effect in Effects)
			typeof (Sound).GetField (effect).SetValue (sound, new SoundEffect { mysound = new[] { Clip (effect, 0.5f) }, soundorder = new int[0], pitchorder = new float[0] });
		controllerObject.AddComponent<Script_DialoguesManager> ();
		Script_MusicManager music = controllerObject.AddComponent<Script_MusicManager> ();
		// Six tracks, each a child of the controller with its own 60 s clip; baseVolumes gives one
		// volume per track in the same order.
		music.tracks = Enumerable.Range (0, 6).Select (i => Speaker (Node ("Track" + i, controllerObject.transform), Clip ("Track" + i, 60))).ToArray ();
		music.baseVolumes = new[] { 1f, 0.8f, 0.8f, 0.6f, 0.6f, 0.6f };

		// Players
		Material groundMat = new Material ("Ground");
		// One Blob prefab is shared by both players.
		Transform blob = Shadow ("Blob");
		Transform[] players = new Transform[2];
		for (int id = 1; id <= 2; id++)
		{
			// Player 1 starts at x = 2 and player 2 at x = 4, both 10 above the ground.
			GameObject go = Node ("Perso" + id, null, new Vector3 (id * 2, 10, 0));
			go.AddComponent<Rigidbody> ();
			// A 0.6 × 2 × 0.6 collider from the feet up to y = 2.
			Solid (go, Box (new Vector3 (0.6f, 2, 0.6f), Vector3.up));
			Speaker (go, Clip ("Footsteps", 1));
			Script_Perso perso = go.AddComponent<Script_Perso> ();
			perso.PersoID = id;
			perso.controller = controller;
			perso.GroundMat = groundMat;
			perso.CamMoveCurve = Curve (0, 1);
			perso.WalkSpeed = Curve (0, 1);
			perso.CamMultFeet = Curve (0, 1);
			perso.Blob = blob;
			perso.CameraVector = new Vector3 (0.5f, 1, -4);
			perso.DrivercamPos = new Vector3 (0, 1, 1);

			GameObject cam = Node ("Camera" + id, go.transform, new Vector3 (0, 1.5f, -4));
			perso.Camera = cam.transform;
			TextMesh interactext = Text ("Interactext", cam.transform, new Vector3 (0, 0, 2));
			// The shadow text is a child of the main text, moved 0.02 right, 0.02 down and 0.01
			// back from it.
			Text ("InteractextShadow", interactext.transform, new Vector3 (0.02f, -0.02f, 0.01f));
			perso.Interactext = interactext.transform;
			GameObject model = Node ("Model", go.transform);
			GameObject body = Node ("Body", model.transform);
			perso.anim = body.AddComponent<Animation> ();
			foreach (string clip in Clips)
				perso.anim.AddClip (new AnimationClip { name = clip, length = 0.5f, wrapMode = clip == "Anim_JumpStart" ? WrapMode.Once : WrapMode.Loop }, clip);
			perso.dust = Node ("Dust", go.transform).AddComponent<ParticleSystem> ();
			perso.CameraBack = Node ("CameraBack" + id, go.transform, new Vector3 (0, 1.5f, -4)).transform;

			// Each player has two cameras: the front one on Camera, the back one on CameraBack.
			Camera front = cam.AddComponent<Camera> (), back = perso.CameraBack.gameObject.AddComponent<Camera> ();
			// The id decides which controller and music fields get this player, and players keeps
			// both for the ground script.
			if (id == 1) { controller.cam1 = front; controller.camback1 = back; controller.Perso1 = go.transform; music.perso1o = go; }
			else { controller.cam2 = front; controller.camback2 = back; controller.Perso2 = go.transform; music.perso2o = go; }
			players[id - 1] = go.transform;
		}

		// Prefabs
		GameObject bump = Node ("GroundBump", null);
		// The bump shares layer 8 with the ground.
		bump.layer = 8;
		Shape (bump, Plane (5));
		bump.AddComponent<Script_GroundBump> ();

		GameObject rock = Node ("Rock", null);
		Shape (rock, Box (new Vector3 (2, 2, 2), Vector3.zero));

		GameObject house = Node ("House", null);
		// An 8 × 6 × 8 box centred 3 up, so it spans y = 0 to 6.
		Solid (house, Box (new Vector3 (8, 6, 8), Vector3.up * 3));

		// The shelter stands pitched up by -90°: its local z is the world's up, so the roof sits
		// 5 above it (4 above the ground).
		GameObject refuge = Node ("Refuge", null);
		// The box is 0.5 thick along local z and centred at z = 5.
		Solid (refuge, Box (new Vector3 (8, 8, 0.5f), Vector3.forward * 5));

		GameObject car = Node ("Car", null);
		car.tag = "Voiture";
		Rigidbody carBody = car.AddComponent<Rigidbody> ();
		carBody.drag = 0.5f;
		carBody.angularDrag = 3;
		// The solid body spans y = 0 to 1.4; the trigger below is 6 × 3 × 8 around y = 1, wider
		// than the car on every side.
		Solid (car, Box (new Vector3 (2, 1.4f, 4), Vector3.up * 0.7f));
		Solid (car, Box (new Vector3 (6, 3, 8), Vector3.up), true);
		Speaker (car, Clip ("CarSlide", 1));
		Script_Voiture voiture = car.AddComponent<Script_Voiture> ();
		// Four seats, two in front at z = 0.3 and two behind at z = -1, matching the four
		// Passengers slots.
		voiture.SeatsPos = new[] { new Vector3 (-0.5f, 0.5f, 0.3f), new Vector3 (0.5f, 0.5f, 0.3f), new Vector3 (-0.5f, 0.5f, -1), new Vector3 (0.5f, 0.5f, -1) };
		voiture.Passengers = new Transform[4];
		voiture.ForwardSpeed = 1;
		voiture.RotateSpeed = 100;
		voiture.MaxSpeed = 20;
		voiture.carmesh = new[] { Box (new Vector3 (2, 0.6f, 2), Vector3.zero), Box (new Vector3 (2, 0.8f, 1.5f), Vector3.zero) };
		voiture.Shadow = Shadow ("Shadow");
		car.AddComponent<Script_VoitureEditor> ();
		GameObject engine = Node ("Engine", car.transform);
		Speaker (engine, Clip ("Engine", 2));
		GameObject top = Node ("Top", engine.transform, new Vector3 (0, 1.7f, 0));
		// Top reuses carmesh[0] and sits 1.7 above the engine.
		Shape (top, voiture.carmesh[0]);
		Speaker (top, Clip ("Throttle", 2));
		foreach (Vector3 wheel in new[] { new Vector3 (-0.9f, 0.3f, 1.5f), new Vector3 (0.9f, 0.3f, 1.5f), new Vector3 (-0.9f, 0.3f, -1.5f), new Vector3 (0.9f, 0.3f, -1.5f) })
			Node ("Wheel", car.transform, wheel).AddComponent<ParticleSystem> ();
		Node ("Dust", car.transform).AddComponent<ParticleSystem> ();

		GameObject ange = Node ("Ange", null);
		// The NPC script and the idle clip use the same Animation component.
		ange.AddComponent<Script_NPC> ().anim = ange.AddComponent<Animation> ();
		ange.GetComponent<Animation> ().AddClip (new AnimationClip { name = "Anim_Idle", length = 1, wrapMode = WrapMode.Loop }, "Anim_Idle");
		GameObject bubble = Node ("Bulle", ange.transform, new Vector3 (0, 3, 0));
		Script_BulleText bulle = bubble.AddComponent<Script_BulleText> ();
		bulle.timePauseCharacter = 0.05f;
		bulle.timePauseLine = 1;
		bulle.textMesh = Text ("Text", bubble.transform, Vector3.zero);
		// Both text meshes sit at the bubble's origin.
		bulle.textMesh2 = Text ("TextShadow", bubble.transform, Vector3.zero);
		bulle.planBulle = Node ("PlanBulle", bubble.transform);
		Paint (bulle.planBulle, "Bulle");
		bulle.myNPC = ange;

		// Ground
		GameObject ground = Node ("Ground", null);
		ground.layer = 8;
		// The visible plane is 10 × 10 with grid spacing 1, while the collider plane is 10000 ×
		// 10000 with spacing 1000.
		Shape (ground, Plane (5));
		Solid (ground, Plane (5000));
		Script_Ground world = ground.AddComponent<Script_Ground> ();
		world.GroundBump = Prefab (bump).transform;
		world.Rock = Prefab (rock).transform;
		world.House = Prefab (house).transform;
		world.Refuge = Prefab (refuge).transform;
		world.Car = Prefab (car).transform;
		world.Ange = Prefab (ange).transform;
		world.Perso1 = players[0];
		world.Perso2 = players[1];
	}

	// Holds "FRAMES TOKEN…" for FRAMES frames and tells how the game stands then.
	public static string Run (string line)
	{
		// The first token is the frame count and the rest are inputs; the caller never passes a
		// blank line, so there is always a first token.
		string[] tokens = line.Split (new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		// Inputs are cleared first, so nothing from the previous line stays held.
		Input.ResetInputAxes ();
		KeyCode key;
		foreach (string token in tokens.Skip (1))
		{
			string[] axis = token.Split ('=');
			// A token with one '=' sets an axis, with '+' standing for a space in its name
			// ("Mouse+X=-0.5" sets "Mouse X" to -0.5) and the value read with '.' as decimal
			// point; otherwise a KeyCode name, or a plain number, which Enum.TryParse also
			// accepts, holds that key; anything else is taken as a button name.
			if (axis.Length == 2)
				Input.SetAxis (axis[0].Replace ('+', ' '), float.Parse (axis[1], CultureInfo.InvariantCulture));
			else if (Enum.TryParse (token, out key))
				Input.SetKey (key);
			else
				Input.SetButton (token);
		}
		var sounds = new List<string> ();
		// A zero or negative count runs no frame; a first token that is not an integer makes
		// int.Parse throw; the loop also stops early once quitting is asked.
		for (int i = int.Parse (tokens[0]); i > 0 && !Application.quitRequested; i--)
		{
			Scene.RunFrame (FrameTime);
			// After each frame, a sound counts when its source plays with its time still at 0;
			// names gather over all frames of the line, so one may appear more than once.
			sounds.AddRange (UnityEngine.Object.FindObjectsOfType<Script_SoundEffect> ().Select (s => s.audio).Where (a => a.isPlaying && a.time == 0).Select (a => a.clip.name));
		}
		return Status (sounds);
	}

	static string Status (List<string> sounds)
	{
		// Plants counts the Life entries of at least 1; traces counts the lightning traces alive
		// now.
		Script_Controller c = Script_Controller.Instance;
		string status = string.Format (CultureInfo.InvariantCulture, "t={0:F2} started={1} players={2} day={3:F3} storm={4} traces={5} plants={6}",
			Time.time, c.GameStarted, c.PlayerNumber, c.DayTime, c.GetComponent<Script_EclairsManager> ().stormMode ? "on" : "off",
			UnityEngine.Object.FindObjectsOfType<Script_TraceEclair> ().Length, c.Life.Count (l => l >= 1));
		// Players are reported in order Perso1 then Perso2, each with the first playing clip name
		// from Clips, or "-" when none plays.
		foreach (Transform player in new[] { c.Perso1, c.Perso2 })
		{
			Script_Perso p = player.GetComponent<Script_Perso> ();
			status += string.Format (" | {0} {1} {2} car={3} seat={4} text=\"{5}\" talk={6}", player.name, player.position,
				Clips.FirstOrDefault (p.anim.IsPlaying) ?? "-", p.InCar, p.CarSeat, p.Interactext.GetComponent<TextMesh> ().text, p.Talking);
		}
		// Only bubbles whose plane is shown are reported, with line breaks turned into "/" so the
		// status stays on one line.
		foreach (Script_BulleText bulle in UnityEngine.Object.FindObjectsOfType<Script_BulleText> ().Where (b => b.planBulle.renderer.enabled))
			status += " | bubble \"" + bulle.textMesh.text.Replace ("\n", "/") + "\"";
		return status + " | sounds: " + string.Join (" ", sounds);
	}
}
