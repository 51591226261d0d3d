using System.Linq;
using UnityEngine;

// Starts a game through the start and puts players where a test needs them.
static class Play
{
	public static Script_Controller C { get { return Script_Controller.Instance; } }
	public static Script_Ground World { get { return Script_Ground.instance; } }

	public static Script_Perso P (int id) { return GameObject.Find ("Perso" + id).GetComponent<Script_Perso> (); }

	// A started game, the players standing on open ground, 6 apart.
	public static void Start (int players = 1, int seed = 7)
	{
		Game.Build (seed);
		Game.Run (players == 2 ? "1 D" : "1");
		Game.Run ("1 Return");
		Vector3 open = Open ();
		Put (P (1), open);
		Put (P (2), open + Vector3.right * 6);
		Game.Run ("10");
	}

	// A spot whose ground is bare for 40 units around.
	public static Vector3 Open ()
	{
		RaycastHit hit;
		for (float x = -4000; ; x += 173)
			if (Enumerable.Range (0, 25).All (i => Physics.Raycast (new Ray (new Vector3 (x + i % 5 * 20 - 40, 50, x / 2 + i / 5 * 20 - 40), Vector3.down), out hit, 100)
				&& hit.collider.name == "Ground"))
				return new Vector3 (x, 0, x / 2);
	}

	public static void Put (Script_Perso p, Vector3 position)
	{
		p.transform.position = position;
		p.rigidbody.velocity = Vector3.zero;
	}

	public static string Jump (int id) { return id == 1 ? "Space" : "A_" + id; }

	// Walks the player to the car's side (its left front, the driver's seat, unless told) and
	// takes a seat; gives the status of that frame.
	public static string Board (Script_Perso p, Transform car, float side = -2, float back = 0)
	{
		car.rigidbody.velocity = Vector3.zero;
		Put (p, car.position + car.right * side - car.forward * back);
		Game.Run ("2");
		string status = Game.Run ("1 " + Jump (p.PersoID));
		Game.Run ("1");
		return status;
	}

	// A car standing still on open ground, away from the players.
	public static Transform Car (Vector3 at, int index = 1)
	{
		Transform car = World.Cars[index];
		car.position = at;
		car.rotation = Quaternion.identity;
		car.rigidbody.velocity = Vector3.zero;
		car.rigidbody.angularVelocity = Vector3.zero;
		Game.Run ("20");
		return car;
	}
}
