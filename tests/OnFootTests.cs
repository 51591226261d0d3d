/*
 * Each test starts a game, moves P (1) or P (2) by feeding frame counts and input to Game.Run, and
 * compares positions, animations, sound settings and camera angles before and after. Walk holds an
 * input for 30 frames and returns how far the player went, and Flat removes height so that
 * directions are compared on the ground. Distances are ranges around a base walk of 1.5 to 1.7
 * units per 30 frames, which the diagonal, running and frame-rate checks scale from.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// On foot: walking, jumping, camera, shadow, shelter, dust, world wrap and plants.
public class OnFootTests
{
	static Vector3 Flat (Vector3 v) { return new Vector3 (v.x, 0, v.z).normalized; }

	static Vector3 Walk (Script_Perso p, string input)
	{
		Vector3 from = p.transform.position;
		Game.Run ("30 " + input);
		return p.transform.position - from;
	}

	[Fact]
	public void WalksAndRunsAlongTheCamera ()
	{
		Start ();
		Script_Perso p = P (1);
		Vector3 forward = Flat (p.Camera.forward), right = Flat (p.Camera.right);
		// W and Z both walk forward and Q and A both walk left, and half the stick, L_XAxis_1=0.5,
		// must still cover the full walking distance to the right.
		foreach (var walk in new[] { Tuple.Create ("W", forward), Tuple.Create ("Z", forward), Tuple.Create ("S", -forward), Tuple.Create ("Q", -right), Tuple.Create ("A", -right), Tuple.Create ("D", right), Tuple.Create ("L_XAxis_1=0.5", right) })
		{
			C.DayTime = 0;
			Vector3 moved = Walk (p, walk.Item1);
			Assert.True (Vector3.Angle (moved, walk.Item2) < 3, walk.Item1);
			Assert.InRange (moved.magnitude, 1.5f, 1.7f);
			Assert.True (p.anim.IsPlaying ("Anim_Walk"));
			Assert.Equal (1.5f, p.anim["Anim_Walk"].speed, 3);
			Assert.Equal (0.95f, p.audio.pitch, 3);
			Assert.Equal (0.3f, p.audio.volume, 3);
			Assert.True (p.dust.enableEmission);
		}
		Assert.True (Vector3.Angle (p.anim.transform.parent.forward, right) < 3);

		// Diagonal input is not shortened: about 1.6 × √2 ≈ 2.26 units, hence 2.2 to 2.4.
		Assert.InRange (Walk (p, "W D").magnitude, 2.2f, 2.4f);
		Assert.True (p.anim.IsPlaying ("Anim_Walk"));
		// Each tuple is the input, the distance and the step sound's pitch; full stick runs like
		// shift, and the diagonal run, 6.5 × √2 ≈ 9.2, is again not shortened.
		foreach (var run in new[] { Tuple.Create ("W LeftShift", 6.5f, 1.7f), Tuple.Create ("L_YAxis_1=-1", 6.5f, 1.7f), Tuple.Create ("W D LeftShift", 9.2f, 2.1142f) })
		{
			Assert.InRange (Walk (p, run.Item1).magnitude, run.Item2 - 0.2f, run.Item2 + 0.2f);
			Assert.True (p.anim.IsPlaying ("Anim_Run"));
			Assert.Equal (run.Item3, p.audio.pitch, 2);
		}
		Assert.True (Vector3.Angle (p.anim.transform.parent.forward, forward + right) < 3);

		Assert.True (Walk (p, "").magnitude < 0.5f);
		Assert.True (p.anim.IsPlaying ("Anim_Idle"));
		Assert.Equal (0f, p.audio.volume);
		Assert.False (p.dust.enableEmission);

		// At twice the frame rate a second's walk goes as far.
		Vector3 from = p.transform.position;
		// W stays held for all 60 frames because Input.SetKey only adds to the held set and
		// RunFrame never empties it.
		Input.SetKey (KeyCode.W);
		for (int frame = 0; frame < 60; frame++)
			Scene.RunFrame (Game.FrameTime / 2);
		Assert.InRange ((p.transform.position - from).magnitude, 1.5f, 1.7f);
	}

	[Fact]
	public void JumpsOncePerPressFallsAndLands ()
	{
		Start ();
		Script_Perso p = P (1);
		float ground = p.transform.position.y;
		// Space is held for 51 frames yet gives one jump: upward speed 5 to 6 at first, falling by
		// frame 21, back on the starting height by frame 51.
		Game.Run ("1 Space");
		Assert.True (p.anim.IsPlaying ("Anim_JumpStart"));
		Assert.InRange (p.rigidbody.velocity.y, 5, 6);
		Game.Run ("20 Space");
		Assert.True (p.rigidbody.velocity.y < 0);
		Assert.True (p.anim.IsPlaying ("Anim_Fall"));
		Game.Run ("30 Space");
		Assert.Equal (ground, p.transform.position.y, 2);
		Assert.True (p.anim.IsPlaying ("Anim_Idle"));

		// No new jump while the jump start still plays.
		Game.Run ("1");
		Game.Run ("1 A_1");
		Assert.True (p.anim.IsPlaying ("Anim_JumpStart"));
		Put (p, p.transform.position);
		Game.Run ("1");
		Game.Run ("1 Space");
		Assert.True (p.rigidbody.velocity.y < 1);
	}

	[Fact]
	public void CameraTurnsWithMouseOrStickAndKeepsItsPitch ()
	{
		Start ();
		Script_Perso p = P (1);
		// Each tuple is the input and a factor turned into degrees as factor × 160 × FrameTime,
		// with +360 and % 360 keeping the left turn in 0 to 360; the factors fit Mouse X ÷ 12 when
		// larger in size than the stick: 3 gives 0.25, beaten by 0.5, while 24 gives 2.
		foreach (var turn in new[] { Tuple.Create ("Mouse+X=3 R_XAxis_1=0.5", 0.5f), Tuple.Create ("Mouse+X=24 R_XAxis_1=0.5", 2f), Tuple.Create ("Mouse+X=-36", -3f) })
		{
			float yaw = p.CameraAngY;
			Game.Run ("1 " + turn.Item1);
			Assert.Equal ((yaw + 360 + turn.Item2 * 160 * Game.FrameTime) % 360, p.CameraAngY, 3);
		}
		// The exact 45 and 300 after sixty frames of steady input show where the pitch stops; 300
		// lies 60 degrees the other way.
		Game.Run ("60 Mouse+Y=-24");
		Assert.Equal (45f, p.CameraAngZ);
		Assert.Equal (33f, p.Camera.GetComponent<Camera> ().fieldOfView, 3);
		Game.Run ("60 R_YAxis_1=-1");
		Assert.Equal (300f, p.CameraAngZ);
		Assert.Equal (63f, p.Camera.GetComponent<Camera> ().fieldOfView, 3);
		Assert.True (Vector3.Distance (p.Camera.position, p.transform.position) < 1);
		Assert.Equal (p.Camera.rotation.y, p.CameraBack.rotation.y, 4);

		// The head bob only moves the camera while walking.
		Vector3 still = p.Camera.localPosition;
		Game.Run ("1");
		Assert.Equal (still, p.Camera.localPosition);
		Game.Run ("30 W");
		still = p.Camera.localPosition;
		Game.Run ("1 W");
		Assert.NotEqual (still.y, p.Camera.localPosition.y, 3);
	}

	[Fact]
	public void SecondPlayerUsesItsOwnGamepad ()
	{
		Start (2);
		Script_Perso p = P (2);
		float yaw = P (1).CameraAngY;
		Vector3 forward = Flat (p.Camera.forward), from = P (1).transform.position;
		// W in the same run moves P (1) its usual 1.5 to 1.7 units, so the keyboard drives player
		// 1 while the _2 axis drives P (2).
		Assert.True (Vector3.Angle (Walk (p, "L_YAxis_2=-1 W"), forward) < 3);
		Assert.InRange ((P (1).transform.position - from).magnitude, 1.5f, 1.7f);
		Game.Run ("1 A_2");
		Assert.True (p.anim.IsPlaying ("Anim_JumpStart"));
		Game.Run ("1 R_XAxis_2=1");
		Assert.NotEqual (313f, p.CameraAngY);
		Assert.Equal (yaw, P (1).CameraAngY);
	}

	[Fact]
	public void BlobLiesUnderThePlayerOnFootOnly ()
	{
		Start ();
		Script_Perso p = P (1);
		Assert.True (p.Blob.renderer.enabled);
		Assert.Equal (p.transform.position.x, p.Blob.position.x, 3);
		Assert.Equal (0.01f, p.Blob.position.y, 3);
		Assert.True (Vector3.Angle (p.Blob.forward, Vector3.up) < 1);
		Board (p, Car (p.transform.position + Vector3.forward * 12));
		Assert.True (p.InCar);
		Assert.False (p.Blob.renderer.enabled);
	}

	[Fact]
	public void ShelterCountsOnlyUnderTheRoof ()
	{
		Start ();
		Script_Perso p = P (1);
		Assert.False (p.UnderAbri);
		Transform refuge = World.Houses[1];
		// One unit up and 3 along the house's right from World.Houses[1] counts as under the roof
		// after 5 frames; boarding a car out in the open ends it.
		Put (p, refuge.position + Vector3.up + refuge.right * 3);
		Game.Run ("5");
		Assert.True (p.UnderAbri);
		Board (p, Car (Open () + Vector3.forward * 20));
		Assert.False (p.UnderAbri);
	}

	[Fact]
	public void DustIsOffAtDusk ()
	{
		Start ();
		Script_Perso p = P (1);
		C.DayTime = 0.7f;
		Game.Run ("5 W");
		Assert.False (p.dust.enableEmission);
		C.DayTime = 0.3f;
		Game.Run ("5 W");
		Assert.True (p.dust.enableEmission);
	}

	[Fact]
	public void WorldWrapsAtAllFourEdges ()
	{
		Start ();
		Script_Perso p = P (1);
		Transform car = World.Cars[2];
		foreach (var edge in new[] { Tuple.Create (5001f, 0f), Tuple.Create (-5001f, 0f), Tuple.Create (0f, 5001f), Tuple.Create (0f, -5001f) })
		{
			// Each tuple is a point 1 unit past an edge; the player and World.Cars[2] must come
			// back 1 unit inside the opposite edge, 5001 to -4999, with the other coordinate left
			// at 0.
			Vector3 past = new Vector3 (edge.Item1, 1, edge.Item2), back = new Vector3 (-Math.Sign (edge.Item1) * 4999, 1, -Math.Sign (edge.Item2) * 4999);
			Put (p, past);
			car.position = past;
			Game.Run ("1");
			foreach (Transform t in new[] { p.transform, car })
			{
				Assert.Equal (edge.Item1 == 0 ? 0 : back.x, t.position.x, 0);
				Assert.Equal (edge.Item2 == 0 ? 0 : back.z, t.position.z, 0);
			}
		}
	}

	[Fact]
	public void PlantsPopAroundPlayersGrowAndWither ()
	{
		Game.Build (8);
		Game.Run ("1");
		Vector3 player = C.Perso1.position, car = World.Cars[0].position;
		for (int i = 0; i < 40; i++)
		{
			Vector3 plant = C.PopGrass[i].position;
			Assert.Equal (0f, C.Life[i]);
			Assert.True (new Vector2 (plant.x - car.x, plant.z - car.z).magnitude > 7.99f);
			float away = new Vector2 (plant.x - player.x, plant.z - player.z).magnitude;
			// Each plant lies 10 × its MaxLife from the player on the ground, a MaxLife of 2
			// giving 20 units, unless it sits on the 8-unit ring kept clear around World.Cars[0].
			Assert.True (Math.Abs (away - 10 * C.MaxLife[i]) < 0.01f || new Vector2 (plant.x - car.x, plant.z - car.z).magnitude < 8.01f);
		}
		Game.Run ("30");
		Assert.Contains (C.PopGrass, g => g.GetComponent<MeshCollider> ().enabled);
		Assert.Contains (C.PopGrass, g => !g.GetComponent<MeshCollider> ().enabled);
		int k;
		while ((k = C.Life.FindIndex (l => l == 1)) < 0)
			Game.Run ("1");
		Assert.Equal (Vector3.one, C.PopGrass[k].GetChild (0).localScale);

		// A plant stays while a player stands by it, and withers once nobody is near.
		Put (P (1), C.PopGrass[k].position + Vector3.up);
		Game.Run ("20");
		Assert.Equal (1f, C.Life[k]);
		Vector3 open = Open ();
		Put (P (1), open);
		Game.Run ("20");
		Assert.True (C.Life[k] > 1);
		Game.Run ("60");
		Assert.InRange (Vector3.Distance (C.PopGrass[k].position, open), 9, 31);
		Assert.Contains (C.PopGrass[k].GetChild (0).GetComponent<MeshFilter> ().sharedMesh, C.meshes);
	}

	[Fact]
	public void PlantsKeepAwayFromAPlayerInACar ()
	{
		Start (2);
		Board (P (1), Car (P (1).transform.position + Vector3.forward * 12));
		Vector3 player = P (1).transform.position;
		for (int i = 0; i < 40; i++)
			C.Life[i] = 2;
		Game.Run ("2");
		Vector3 walker = P (2).transform.position;
		for (int i = 0; i < 40; i++)
		{
			Vector3 plant = C.PopGrass[i].position;
			float fromCar = new Vector2 (plant.x - player.x, plant.z - player.z).magnitude, fromWalker = new Vector2 (plant.x - walker.x, plant.z - walker.z).magnitude;
			// With every Life set to 2, each plant after two frames is either over 59.5 units from
			// the player in the car or at 10 × MaxLife, within 0.5, from P (2).
			Assert.True (fromCar > 59.5f || Math.Abs (fromWalker - 10 * C.MaxLife[i]) < 0.5f, fromCar + " " + fromWalker);
		}
	}
}
