/*
 * Checks cars through whole frames: Ready starts a game and passes Car a point 15 units ahead of P
 * (1) along world forward, keeping the result in the static car field, and the tests then feed
 * frame counts and input to Game.Run. V looks Script_Voiture up on every read, so it follows
 * whichever car was stored last, as when the horn test swaps in a second car. Game.Run's result is
 * matched on its tail, the sounds after "sounds: ", where an empty tail means none.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Cars: what a player near one is offered, boarding, leaving, flipping, driving, horn, dust,
// shadows, impacts, a pushed body and the seat crosses.
public class CarTests
{
	static Transform car;
	static Script_Voiture V { get { return car.GetComponent<Script_Voiture> (); } }

	static Script_Perso Ready (int players = 1)
	{
		Start (players);
		car = Car (P (1).transform.position + Vector3.forward * 15);
		return P (1);
	}

	/// <summary>
	/// Fails unless the text mesh and its first child agree, so each read of the offer checks both.
	/// </summary>
	static string Text (Script_Perso p)
	{
		Assert.Equal (p.Interactext.GetComponent<TextMesh> ().text, p.Interactext.GetChild (0).GetComponent<TextMesh> ().text);
		return p.Interactext.GetComponent<TextMesh> ().text;
	}

	[Fact]
	public void NearACarThePlayerIsOfferedASeatOrAFlip ()
	{
		Script_Perso p = Ready ();
		Assert.Null (p.NearCar);
		// Each tuple is an offset along car.right, an offset backward along car.forward and the
		// expected offer: 2 units to the left gives Drive, 2 to the right and 1.5 back gives Sit.
		foreach (var offer in new[] { System.Tuple.Create (-2f, 0f, "Drive"), System.Tuple.Create (2f, 1.5f, "Sit") })
		{
			Put (p, car.position + car.right * offer.Item1 - car.forward * offer.Item2);
			Game.Run ("2");
			Assert.Equal (car, p.NearCar);
			Assert.Equal (offer.Item3, Text (p));
		}
		// Any four non-null entries make the car full; a fresh array of four nulls empties it
		// again before the tilt check.
		V.Passengers = new[] { car, car, car, car };
		Game.Run ("1");
		Assert.Equal ("Car full.", Text (p));
		V.Passengers = new Transform[4];
		car.rotation = Quaternion.Euler (new Vector3 (0, 0, 75));
		Put (p, car.position - Vector3.right * 2.5f);
		Game.Run ("2");
		Assert.Equal ("Flip the car", Text (p));
		Put (p, car.position + Vector3.right * 30);
		Game.Run ("2");
		Assert.Null (p.NearCar);
		Assert.Equal ("", Text (p));
	}

	[Fact]
	public void PlayersBoardTheNearestFreeSeatAndLeave ()
	{
		Script_Perso p = Ready (2), q = P (2);
		// q boards from the Sit spot of the first test, 2 right and 1.5 back, and gets CarSeat 3,
		// leaving seat 0 free for p, who becomes the driver.
		Assert.EndsWith ("sounds: DoorOpen Beltclick", Board (q, car, 2, 1.5f));
		Assert.Equal (3, q.CarSeat);
		Assert.EndsWith ("sounds: DoorOpen Demarrage", Board (p, car));
		Assert.True (p.InCar && p.Driver);
		Assert.Equal (p.transform, V.Driver);
		Assert.Equal (p.transform, V.Passengers[0]);
		Assert.Equal (car, p.transform.parent);
		// With the body kinematic, Physics.Step skips it, and with the collider off it is neither
		// hit by rays nor rests on the car.
		Assert.True (p.rigidbody.isKinematic && !p.collider.enabled);
		Game.Run ("30");
		Assert.True (Vector3.Distance (p.transform.localPosition, V.SeatsPos[0]) < 0.1f);
		Assert.True (q.anim.IsPlaying ("Anim_DrivePassenger"));
		Assert.Equal (6.18f, Vector3.Distance (p.Camera.position, car.position), 1);
		Assert.Equal (20f, p.Camera.GetComponent<Camera> ().fieldOfView, 3);

		car.rigidbody.velocity = car.forward * 8;
		Assert.EndsWith ("sounds: DoorClose", Game.Run ("1 Space"));
		Assert.False (p.InCar);
		Assert.Null (V.Driver);
		Assert.Null (V.Passengers[0]);
		Assert.Null (p.transform.parent);
		Assert.True (!p.rigidbody.isKinematic && p.collider.enabled);
		Assert.True (Vector3.Angle (p.transform.up, Vector3.up) < 0.1f);
		Assert.True (car.audio.isPlaying);
		Assert.Equal (q.transform, V.Passengers[3]);
	}

	[Fact]
	public void SpaceAtATiltedCarFlipsIt ()
	{
		Script_Perso p = Ready ();
		// The extra frame after Space gives any force added during the Space frame the next
		// Physics.Step, where AddForce takes effect.
		car.rotation = Quaternion.Euler (new Vector3 (0, 0, 80));
		Put (p, car.position - Vector3.right * 2.5f);
		Game.Run ("2");
		Game.Run ("1 Space");
		Game.Run ("1");
		Assert.False (p.InCar);
		Assert.True (car.rigidbody.velocity.y > 5);
		Assert.True (car.rigidbody.angularVelocity.x > 5);
	}

	[Fact]
	public void TheDriverDrivesOnTheGroundUpToMaxSpeed ()
	{
		Script_Perso p = Ready ();
		Board (p, car);
		AudioSource engine = car.GetChild (0).audio, throttle = car.GetChild (0).GetChild (0).audio;
		Vector3 forward = car.forward, from = car.position;
		Game.Run ("30 W");
		Assert.True (Vector3.Dot (car.position - from, forward) > 5);
		Assert.True (p.anim.IsPlaying ("Anim_DriveForward"));
		Assert.Equal (1f, engine.volume);
		Assert.Equal (0.12f, throttle.volume, 3);
		Assert.Equal (1.3f, throttle.pitch, 3);
		Game.Run ("60 W R_YAxis_1=-1");
		Assert.InRange (car.rigidbody.velocity.magnitude, 15, V.MaxSpeed + 0.01f);
		Assert.Equal (345f, p.CameraAngZ);

		// Angular velocity is zeroed between runs so each sign comes from that run alone;
		// reversing with S A turns the same way as going forward with W D.
		Game.Run ("2 W D");
		Assert.True (car.rigidbody.angularVelocity.y > 0 && p.anim.IsPlaying ("Anim_DriveRight"));
		car.rigidbody.angularVelocity = Vector3.zero;
		Game.Run ("2 W A");
		Assert.True (car.rigidbody.angularVelocity.y < 0 && p.anim.IsPlaying ("Anim_DriveLeft"));
		car.rigidbody.angularVelocity = Vector3.zero;
		car.rigidbody.velocity = -car.forward * 5;
		Game.Run ("2 S A");
		Assert.True (car.rigidbody.angularVelocity.y > 0);

		// In the air the throttle does nothing.
		car.rigidbody.velocity = Vector3.zero;
		// Lifted 50 units, the car falls for the three frames, so holding W must leave its
		// ground-plane speed under 0.1.
		car.position += Vector3.up * 50;
		Game.Run ("3 W");
		Assert.False (V.Grounded);
		Assert.InRange (new Vector2 (car.rigidbody.velocity.x, car.rigidbody.velocity.z).magnitude, 0, 0.1f);

		Game.Run ("1 Space");
		Game.Run ("10");
		Assert.InRange (engine.volume, 0.6f, 0.7f);
	}

	[Fact]
	public void HornHonksAndHopsAGroundedCar ()
	{
		Script_Perso p = Ready (2);
		Board (p, car);
		Game.Run ("10");
		foreach (string horn in new[] { "E", "X", "X_1" })
		{
			Assert.EndsWith ("sounds: Klaxon", Game.Run ("1 " + horn));
			Game.Run ("1");
			Assert.True (car.rigidbody.velocity.y > 2);
			Game.Run ("60");
		}
		car = Car (P (2).transform.position - Vector3.forward * 15, 2);
		Board (P (2), car);
		Game.Run ("10");
		Assert.EndsWith ("sounds: Klaxon", Game.Run ("1 X_2"));
		car.position += Vector3.up * 50;
		Game.Run ("1");
		Assert.EndsWith ("sounds: ", Game.Run ("1 X_2"));
	}

	[Fact]
	public void WheelsRaiseDustAtSpeedAndCastShadows ()
	{
		Ready ();
		var wheels = car.GetComponentsInChildren<ParticleSystem> ().Take (4).ToArray ();
		car.rigidbody.velocity = car.forward * 15;
		Game.Run ("1");
		Assert.All (wheels, w => Assert.True (w.enableEmission));
		Assert.True (car.GetComponentsInChildren<ParticleSystem> ()[4].enableEmission);
		car.rigidbody.velocity = car.forward * 5;
		Game.Run ("1");
		Assert.All (wheels, w => Assert.False (w.enableEmission));
		for (int i = 0; i < 4; i++)
		{
			Assert.True (V.Shadows[i].renderer.enabled);
			Assert.Equal (new Vector3 (wheels[i].transform.position.x, 0.03f, wheels[i].transform.position.z), V.Shadows[i].position);
		}
	}

	[Fact]
	public void ACarLandingHardNearAPlayerPlaysTheImpact ()
	{
		Script_Perso p = Ready ();
		// Each tuple is the distance ahead, the vertical velocity and the expected sound: only a
		// -10 fall 10 units away plays ImpactCar. Starting 3 units up, the car loses its resting
		// collider, so Physics.Step sends OnCollisionEnter again on landing.
		foreach (var drop in new[] { System.Tuple.Create (10f, -10f, "ImpactCar"), System.Tuple.Create (10f, -3f, ""), System.Tuple.Create (60f, -10f, "") })
		{
			car.position = p.transform.position + Vector3.forward * drop.Item1 + Vector3.up * 3;
			car.rigidbody.velocity = Vector3.up * drop.Item2;
			Assert.EndsWith ("sounds: " + drop.Item3, Game.Run ("10"));
		}
	}

	[Fact]
	public void CarFouPushesItsBodyForward ()
	{
		Ready ();
		car.gameObject.AddComponent<CarFouScript> ();
		Game.Run ("30");
		Assert.InRange (Vector3.Dot (car.rigidbody.velocity, car.forward), 3, 5);
	}

	[Fact]
	public void SeatsAreMarkedWithCrosses ()
	{
		Ready ();
		Game.Run ("1");
		for (int i = 0; i < 4; i++)
		{
			Vector3 seat = car.TransformPoint (V.SeatsPos[i]);
			// Debug.lines keeps only the last frame's lines; a seat's cross is the three lines
			// centred exactly on it, red for seat 0 and yellow for the others.
			var cross = Debug.lines.Where (l => (l.Item1 + l.Item2) / 2 == seat).ToList ();
			Assert.Equal (3, cross.Count);
			Assert.All (cross, l => Assert.Equal (i == 0 ? Color.red : Color.yellow, l.Item3));
		}
	}
}
