/*
 * Each test builds a fresh game with Game.Build, advances it with Game.Run frame scripts and reads
 * the results through Script_Controller.Instance. A script line is a frame count followed by the
 * keys, buttons or axis values held for those frames. The tests share static state: the controller
 * singleton, Console streams, Application.quitRequested and Time. For that reason parallel test
 * runs are turned off for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The start: the title screen, split screen, day cycle, world generation and quitting.
public class StartTests
{
	/// <summary>
	/// This reads the singleton on every access, so it always follows the controller made by the
	/// latest Build.
	/// </summary>
	static Script_Controller C { get { return Script_Controller.Instance; } }

	[Fact]
	public void SampleInputRunsToEscape ()
	{
		var output = new StringWriter ();
		TextWriter console = Console.Out;
		// D picks two players and Return starts the game. Escape on the fifth line quits, so the
		// trailing 30 is never run.
		Console.SetIn (new StringReader ("30\n1 D\n1 Return\n60 W LeftShift\n1 Escape\n30\n"));
		Console.SetOut (output);
		// The finally block restores Console.Out, so a throwing Main does not swallow the output
		// of later tests.
		try { Game.Main (); }
		finally { Console.SetOut (console); }
		// Trim drops the final newline, so the split yields exactly one entry per printed line.
		string[] lines = output.ToString ().Trim ().Split ('\n');
		Assert.Equal (5, lines.Length);
		Assert.StartsWith ("t=3.10 started=True players=2", lines[4]);
		Assert.True (Application.quitRequested);
	}

	[Fact]
	public void TitleSelectsPlayersThenStartsAndFades ()
	{
		Game.Build (1);
		Game.Run ("60");
		Material press = C.PressStart.renderer.material;
		// After 60 frames the start prompt is still fully transparent. By 105 frames it has faded
		// in to about half.
		Assert.Equal (0f, press.GetFloat ("_Alpha"));
		Game.Run ("45");
		Assert.InRange (press.GetFloat ("_Alpha"), 0.4f, 0.6f);
		Assert.False (C.GameStarted);
		// Each pair is an input and the player count it should leave. D, or a positive
		// second-stick axis, gives 2. A, Q, or a negative first-stick axis, gives 1.
		foreach (var pick in new[] { Tuple.Create ("D", 2), Tuple.Create ("A", 1), Tuple.Create ("L_XAxis_2=0.5", 2), Tuple.Create ("Q", 1), Tuple.Create ("L_XAxis_1=-1", 1) })
		{
			Game.Run ("1 " + pick.Item1);
			Assert.Equal (pick.Item2, C.PlayerNumber);
		}
		// The last pick left one player, so the Duo option is drawn smaller than Solo.
		Assert.True (C.Duo.localScale.x < C.Solo.localScale.x);
		Game.Run ("1 Start_2");
		Assert.True (C.GameStarted);
		float title = C.Title.position.y, solo = C.Solo.position.y;
		Game.Run ("15");
		Assert.InRange (C.Duo.renderer.material.GetFloat ("_Alpha"), 0.45f, 0.55f);
		// Fifteen frames after starting, the menu is sliding out: Title moves up, Solo moves down
		// and Duo is half faded.
		Assert.True (C.Title.position.y > title && C.Solo.position.y < solo);
	}

	[Fact]
	public void SplitScreenOpensForTwoPlayersAndCloses ()
	{
		Game.Build (2);
		Game.Run ("40 D");
		// With two players, cam1 takes the top half and cam2 the bottom. Each background camera
		// matches its camera's rect.
		Assert.Equal (1f, C.CamDisplay);
		Assert.Equal (0.5f, C.cam1.rect.y, 3);
		Assert.Equal (0f, C.cam2.rect.y, 3);
		Assert.Equal (C.cam2.rect.y, C.camback2.rect.y);
		Game.Run ("40 Q");
		Assert.Equal (0f, C.CamDisplay);
		// Back to one player, cam1 and its background both sit at y 0.25.
		Assert.Equal (0.25f, C.cam1.rect.y, 3);
		Assert.Equal (0.25f, C.camback1.rect.y, 3);
	}

	[Fact]
	public void DayCycleAdvancesWrapsAndTintsTheWorld ()
	{
		Game.Build (3);
		Game.Run ("1");
		float day = C.DayTime;
		Game.Run ("30");
		// DayTime is a fraction of the day. Each frame adds FrameTime / DayLength, so 30 frames
		// add 30 times that.
		Assert.Equal (day + 30 * Game.FrameTime / C.DayLength, C.DayTime, 4);
		C.DayTime = 0.5f;
		// The player is placed far out at x 4950 while the glitch amount is read.
		C.Perso1.position = new Vector3 (4950, C.Perso1.position.y, C.Perso1.position.z);
		Game.Run ("1");
		Color ambient = C.DayAmbient.Evaluate (0.5f);
		Assert.Equal (ambient.g, C.Cliff.GetColor ("_DayLight").g, 4);
		// The environment colour gets half the ambient, while the cliff and props get the full
		// value.
		Assert.Equal (ambient.g / 2, C.environment.GetColor ("_Color").g, 4);
		Assert.Equal (ambient.b, C.props[1].GetColor ("_DayColor").b, 4);
		Assert.Equal (C.SkyCurve.Evaluate (0.5f).r, C.skydome.GetColor ("_TintColor").r, 4);
		Assert.Equal (C.SkyColor.Evaluate (0.5f).b, C.camback2.backgroundColor.b, 4);
		Assert.InRange (C.GlitchMat.GetFloat ("_Glitch"), 0.8f, 0.86f);
		C.DayTime = 0.999f;
		Game.Run ("1");
		// From 0.999, one frame carries DayTime past 1 and wraps it to just above 0.
		Assert.InRange (C.DayTime, 0f, 0.01f);
	}

	[Fact]
	public void WorldIsGeneratedAroundTheFirstHouse ()
	{
		Game.Build (4);
		Game.Run ("1");
		Script_Ground ground = Script_Ground.instance;
		// Houses[0] is the first house and Houses[1] the refuge. The first car is parked 3 to 4.5
		// units from the refuge.
		Assert.Equal ("House(Clone)", ground.Houses[0].name);
		Assert.Equal ("Refuge(Clone)", ground.Houses[1].name);
		Assert.InRange (Vector3.Distance (ground.Cars[0].position, ground.Houses[1].position), 3, 4.5f);
		Assert.InRange (ground.Houses.Count, 40, 52);
		// Every house except those two gets one NPC.
		Assert.Equal (ground.Houses.Count - 2, UnityEngine.Object.FindObjectsOfType<Script_NPC> ().Length);
		Assert.InRange (ground.Cars.Count, 1 + 20 + 40, 1 + 30 + 50);
		Assert.Equal (3000, UnityEngine.Object.FindObjectsOfType<MeshFilter> ().Count (c => c.name == "Rock(Clone)"));
		var rocks = UnityEngine.Object.FindObjectsOfType<MeshCollider> ().Where (c => c.name == "Rock(Clone)").ToList ();
		// All 3000 rocks have a mesh, but up to 200 may lack a collider.
		Assert.InRange (rocks.Count, 2800, 3000);
		// Each rock's vertices are pushed out along its normals.
		Mesh rock = ground.Rock.GetComponent<MeshFilter> ().sharedMesh;
		Vector3[] shape = rock.vertices, normals = rock.normals;
		Assert.All (rocks, c =>
		{
			Vector3[] pushed = c.sharedMesh.vertices;
			// Every vertex has moved outward along its normal by between 3 and 2000 units.
			Assert.All (Enumerable.Range (0, shape.Length), i => Assert.InRange (Vector3.Dot (pushed[i] - shape[i], normals[i]), 3, 2000));
		});
		Assert.InRange (Vector3.Distance (C.Perso1.position, C.Perso2.position), 1.9f, 10.1f);

		Vector3 middle = (C.Perso1.position + C.Perso2.position) / 2;
		var bumps = UnityEngine.Object.FindObjectsOfType<Script_GroundBump> ();
		Assert.InRange (bumps.Length, 90, 100);
		foreach (Script_GroundBump bump in bumps)
		{
			float height = bump.GetComponent<MeshCollider> ().sharedMesh.bounds.extents.x / 5;
			// Bumps keep clear of the players' midpoint. For example, an extents.x of 50 gives a
			// height of 10, so the bump must be more than 10 * 6 * 1.414 - 5, about 79.9, away.
			Assert.True (Vector3.Distance (bump.transform.position, middle) > height * 6 * Mathf.Sqrt (2) - 5);
		}

		Game.Run ("90");
		RaycastHit hit;
		// After 90 frames every car rests on the ground. A ray cast from 0.5 above it hits
		// something within 0.6.
		Assert.All (ground.Cars, car => Assert.True (Physics.Raycast (new Ray (car.position + Vector3.up * 0.5f, Vector3.down), out hit, 0.6f)));
	}

	[Fact]
	public void EscapeQuits ()
	{
		Game.Build (5);
		Game.Run ("1");
		Assert.False (Application.quitRequested);
		Game.Run ("3 Escape");
		Assert.True (Application.quitRequested);
		// Escape stops the run early: four frames are requested, but the clock stands at two frame
		// steps.
		Assert.Equal (2 * Game.FrameTime, Time.time, 4);
	}
}
