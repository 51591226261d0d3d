/*
 * Drives storms through the Script_EclairsManager on the controller and uses the Play helpers
 * (Start, P, Put, Board, Car, Open, World) brought in by using static. Trace instantiates the bolt
 * prefab's traceur and starts it on a chosen path. Path reads the trace's private point list by
 * reflection, so the bolt geometry can be checked. The tests switch stormMode directly instead of
 * waiting for the cycle, and they set DayTime to pick the light.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

// Storms: their cycle, thunder, bolts, traces with their sparks, and the struck player's teleport.
public class StormTests
{
	static Script_EclairsManager Storm { get { return C.GetComponent<Script_EclairsManager> (); } }
	static Script_TraceEclair[] Traces { get { return Object.FindObjectsOfType<Script_TraceEclair> (); } }

	static List<Vector3> Path (Script_TraceEclair trace)
	{
		// This depends on the private field name listPoints. Renaming that field makes the lookup
		// return null and the test fail.
		return (List<Vector3>)typeof (Script_TraceEclair).GetField ("listPoints", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (trace);
	}

	static Script_TraceEclair Trace (bool explose, params Vector3[] points)
	{
		var trace = ((GameObject)Object.Instantiate (Storm.prefabEclair.GetComponent<Script_Eclair> ().traceur)).GetComponent<Script_TraceEclair> ();
		// The explose flag decides whether a hit teleports the player, as the last test shows.
		trace.InitPath (true, points.ToList (), explose);
		return trace;
	}

	[Fact]
	public void StormsComeAfterTheFirstCalmThenAlternate ()
	{
		Start ();
		var switches = new List<float> ();
		// This polls every half second and records the time of each stormMode change until three
		// changes have been seen.
		for (bool storm = false; switches.Count < 3; Scene.RunFrame (0.5f))
			if (Storm.stormMode != storm)
			{
				storm = Storm.stormMode;
				switches.Add (Time.time);
			}
		// The first storm comes 120 to 181 s in, lasts 30 to 121 s, and the calm after it lasts 60
		// to 181 s.
		Assert.InRange (switches[0], 120, 181);
		Assert.InRange (switches[1] - switches[0], 30, 121);
		Assert.InRange (switches[2] - switches[1], 60, 181);
	}

	[Fact]
	public void ThunderFlashesTheSkyStrongerAtDusk ()
	{
		Start ();
		Storm.stormMode = true;
		// Each pair is a day time and the _Orage level its flash should reach: 1 at 0.7 and 0.5 at
		// 0.3.
		foreach (var flash in new[] { System.Tuple.Create (0.7f, 1f), System.Tuple.Create (0.3f, 0.5f) })
		{
			C.DayTime = flash.Item1;
			// DayTime is reset before every frame so the day does not drift while waiting for the
			// Thunder output.
			while (!Game.Run ("1").EndsWith ("Thunder"))
				C.DayTime = flash.Item1;
			Game.Run ("1");
			Assert.Equal (flash.Item2, C.Cliff.GetFloat ("_Orage"));
			Assert.Equal (Color.white, C.camback1.backgroundColor);
			Assert.Equal (Color.white, C.camback2.backgroundColor);
			// Nine frames later the flash is gone and the sky colour is back.
			Game.Run ("9");
			Assert.Equal (0f, C.Cliff.GetFloat ("_Orage"));
			Assert.NotEqual (Color.white, C.camback1.backgroundColor);
		}
	}

	[Fact]
	public void BoltsFallFromAboveAPlayerToTheGroundOffTheHouses ()
	{
		Start (2);
		Storm.stormMode = true;
		Game.Run ("45");
		Assert.NotEmpty (Traces);
		Storm.stormMode = false;
		foreach (Script_TraceEclair old in Traces)
			Object.Destroy (old.gameObject);
		for (int i = 0; i < 20; i++)
			Object.Instantiate (Storm.prefabEclair);
		Vector3[] players = { C.Perso1.position, C.Perso2.position };
		Game.Run ("1");
		Assert.Empty (Object.FindObjectsOfType<Script_Eclair> ());
		// One frame consumes every bolt and leaves 40 to 44 principal traces, about two per bolt.
		Assert.InRange (Traces.Count (t => t.isPrincipal), 40, 44);
		foreach (Script_TraceEclair trace in Traces.Where (t => t.isPrincipal))
		{
			List<Vector3> path = Path (trace);
			Vector3 top = path[0], end = path[path.Count - 1];
			// A path starts either 200 straight above a player or 600 above within 600 on x and z.
			Assert.Contains (players, p => top == p + Vector3.up * 200 || top.y == p.y + 600 && Mathf.Abs (top.x - p.x) <= 600 && Mathf.Abs (top.z - p.z) <= 600);
			Assert.True (path.Skip (1).All (point => point.y < top.y));
			// The strike point stays more than 39.9 from every house.
			Assert.All (World.Houses, h => Assert.True (Vector3.Distance (h.position, end) > 39.9f));
		}
	}

	[Fact]
	public void TracesRunTheirPathBranchLeaveSparksOnTheGroundAndFade ()
	{
		Start ();
		Vector3 at = Open () + Vector3.right * 20;
		// The path runs from 12 above open ground to 3 below it.
		Script_TraceEclair trace = Trace (false, at + Vector3.up * 12, at + Vector3.up * 9, at + Vector3.up * 6, at + Vector3.up * 3, at - Vector3.up * 3);
		Game.Run ("1");
		Assert.InRange (trace.transform.position.y - at.y, 9, 12);
		Game.Run ("7");
		Assert.InRange (Traces.Count (t => !t.isPrincipal), 1, 3);
		Assert.All (Traces.Where (t => !t.isPrincipal), t => Assert.Equal (0.6f, t.GetComponent<TrailRenderer> ().endWidth));
		CleanParticle[] sparks = Object.FindObjectsOfType<CleanParticle> ();
		Assert.NotEmpty (sparks);
		// The sparks land at ground height even though the path goes below it.
		Assert.All (sparks, s => Assert.Equal (at.y, s.transform.position.y, 3));
		Vector3 end = trace.transform.position;
		// The trail's lifetime in frames. The trace holds still at its end for one frame less than
		// this and is gone two frames later, together with its sparks.
		int fade = (int)(trace.GetComponent<TrailRenderer> ().time / Game.FrameTime);
		Game.Run ((fade - 1).ToString ());
		// Unity's bool conversion is false once an object is destroyed.
		Assert.True (trace);
		Assert.Equal (end, trace.transform.position);
		Game.Run ("2");
		Assert.False (trace);
		Assert.All (sparks, s => Assert.False (s));
	}

	[Fact]
	public void AStruckPlayerLeavesTheCarAndIsTeleported ()
	{
		Start (2);
		Script_Perso p = P (1), q = P (2);
		// The second player is moved 40 away so the first strike cannot reach them.
		Put (q, q.transform.position + Vector3.right * 40);
		Board (p, Car (p.transform.position + Vector3.forward * 15));
		Game.Run ("10");
		Trace (true, p.transform.position + Vector3.up * 20, p.transform.position + Vector3.up * 2);
		Vector3 other = q.transform.position;
		// The exploding strike throws the player out of the car, which is heard as DoorClose, and
		// drops them at height 200 within 3000 on x.
		Assert.EndsWith ("sounds: DoorClose", Game.Run ("3"));
		Assert.False (p.InCar);
		Assert.Equal (200, p.transform.position.y, 0);
		Assert.InRange (p.transform.position.x, -3000, 3000);
		Assert.Equal (other, q.transform.position);

		Vector3 p2 = q.transform.position;
		Trace (true, p2 + Vector3.up * 20, p2 + Vector3.up * 2);
		Game.Run ("3");
		Assert.Equal (200, q.transform.position.y, 0);
		q.Teleport ();
		// Calling Teleport directly also lands the player at 200.
		Assert.Equal (200, q.transform.position.y, 0);

		Put (q, Open ());
		Trace (false, q.transform.position + Vector3.up * 20, q.transform.position + Vector3.up * 2);
		Game.Run ("3");
		// A trace without explose leaves the player on the ground.
		Assert.True (q.transform.position.y < 200);
	}
}
