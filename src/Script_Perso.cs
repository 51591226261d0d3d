/*
 * Runs one of two player characters each frame. It reads gamepad, keyboard and mouse input into
 * the axis and button fields, then either moves the rigidbody on foot or passes steering to the
 * occupied car, and places an orbiting camera that can blend toward a talk view or a car view.
 * Input is sampled at the top of Update, so the movement, camera and car-boarding steps after it
 * all read the same frame's values. Boarding parents the character to the car and turns physics
 * off through UsePhysic; leaving, by jump or Teleport, frees the seat and restores physics. The
 * trigger callbacks keep NearCar set, which drives the interaction text.
 */
using UnityEngine;

public class Script_Perso : MonoBehaviour
{
	/// <summary>
	/// Picks which input axes and which ground-material vector this instance uses; only 1 and 2 are
	/// handled, and any other value reads no input at all.
	/// </summary>
	public	int				PersoID;
	public	Transform		Camera;
	[HideInInspector]
	public	float			XAxis_Cam;
	[HideInInspector]
	public	float			YAxis_Cam;
	[HideInInspector]
	public	float			XAxis_Char;
	[HideInInspector]
	public	float			YAxis_Char;
	[HideInInspector]
	public bool Key_Action;
	[HideInInspector]
	public bool Prev_Action;
	[HideInInspector]
	public	bool			Key_Jump;
	[HideInInspector]
	public	bool			Prev_Jump;
	/// <summary>
	/// Camera yaw (Y) and pitch (Z) in degrees, wrapped into 0–360 by the modulo in Update.
	/// </summary>
	public	float			CameraAngY;
	public	float			CameraAngZ;
	public	Vector3			CameraVector;
	public	Vector3			CameraLookatVector;
	private	Quaternion		CamRot;
	public	bool			InCar;
	public	bool			Driver;
	public	Transform		MyCar;
	/// <summary>
	/// Blend weight from 0 to 1 toward the car camera; it moves by 3 per second, so a full switch
	/// takes about a third of a second.
	/// </summary>
	private	float			CarCam;
	public AnimationCurve CamMoveCurve;
	public Material GroundMat;
	public Animation anim;
	public Transform Blob;
	public AnimationCurve WalkSpeed;
	public Transform NearCar;
	public int CarSeat;
	public Transform CameraBack;
	public Transform Interactext;
	public AnimationCurve CamMultFeet;
	public Vector3 DrivercamPos;
	public Vector3 TalkLookAt;
	public Vector3 TalkLookFrom;
	public float LookAtTalk;
	/// <summary>
	/// Head-bob phase in radians; WalkForce (0–1) scales the bob and ramps up over one second of
	/// movement.
	/// </summary>
	private float CamAngleWalk;
	private float WalkForce;
	public bool UnderAbri;
	public bool Talking;
	public ParticleSystem dust;
	public Script_Controller controller;
	
	private Vector2 currentValueMouse = new Vector2(0, 0);
	private Vector2 previousMousePos = new Vector2(0, 0);
	/// <summary>
	/// Last on-foot camera pose, used as the start point whenever the view blends toward the car
	/// camera.
	/// </summary>
	private Vector3 LastCamShoulder = Vector3.zero;
	private Vector3 LastCamShoulderForward = Vector3.zero;
	
	public float vitesseDeplacementCar;
	private Vector3 lastPosition;
	// Use this for initialization
	void Start ()
	{
		// Each player starts with its own camera yaw and pitch.
		if (PersoID == 1)
		{
			CameraAngY = 117f;
			CameraAngZ = 328f;
		}
		if (PersoID == 2)
		{
			CameraAngY = 313f;
			CameraAngZ = 344f;
		}
		
		CameraLookatVector = Camera.forward;
		
		// Base local rotation captured once; Update rebuilds the camera rotation from it every
		// frame so angles never accumulate.
		CamRot = Camera.localRotation;
		
		// The field is replaced by a spawned copy of the referenced transform, so later code moves
		// the copy.
		Blob = (Transform)Instantiate (Blob);
	}
	
	// Update is called once per frame
	public Vector3 MoveVector = Vector3.zero;
	void Update ()
	{
		// Casts 10 units straight down from 10 units above the character; hitting any other
		// collider first sets UnderAbri. It is always false while in a car.
		Ray ray = new Ray(transform.position + Vector3.up * 10f, Vector3.down);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 10))
		{
			if (hit.collider.transform != transform)
			{
				UnderAbri = true;
			}
			else
				UnderAbri = false;
		}
		else
			UnderAbri = false;
		
		if (InCar)
		{
			UnderAbri = false;
		}
		
		// Dust emission is off while DayTime is between 0.67 and 0.82.
		if (controller.DayTime > 0.67f && controller.DayTime < 0.82f)
			dust.enableEmission = false;
		else
			dust.enableEmission = true;
		// Copied before new input is read, so Prev_* holds last frame's state and "Key && !Prev"
		// detects a fresh press.
		Prev_Action = Key_Action;
		Prev_Jump = Key_Jump;
		
		
		// RECUP INPUTS
		if (Script_Controller.Instance.GameStarted)
		{
			if (PersoID == 1)
			{
				GroundMat.SetVector ("_Player1", transform.position);
				
		        Vector2 rotateAnalog = new Vector2(0, 0);
				
				rotateAnalog.x = Input.GetAxis("R_XAxis_1");
				rotateAnalog.y = Input.GetAxis("R_YAxis_1");
				XAxis_Char = Input.GetAxis("L_XAxis_1");
				YAxis_Char = Input.GetAxis("L_YAxis_1");
				
				Key_Jump = Input.GetButton("A_1");
				
				// Space counts as jump alongside the pad button.
				if (Input.GetButton ("A_1") || Input.GetKey (KeyCode.Space))
					Key_Jump = true;
				else
					Key_Jump = false;
				
				if (Input.GetButton ("X_1") || Input.GetKey (KeyCode.X))
					Key_Action = true;
				else
					Key_Action = false;
				
				// Keys override the stick values just read. Negative Y means forward because
				// movement subtracts camera forward times YAxis_Char; Shift gives 1, in a car 0.8,
				// otherwise 0.5.
				if (Input.GetKey (KeyCode.W) || Input.GetKey (KeyCode.Z))
				{
					if (Input.GetKey (KeyCode.LeftShift))
						YAxis_Char = -1;
					else if (InCar)
						YAxis_Char = -0.8f;
					else
						YAxis_Char = -0.5f;
				}
				
				
				// Aim relatif
		        Screen.lockCursor = true;
		        // Raw mouse deltas are divided by 12, and y is negated to match the stick's sign.
		        Vector2 currentMousePos = new Vector2 (Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
				
				Vector2 mouseAnalog = Vector2.zero;
				mouseAnalog.x = currentMousePos.x / 12f;
				mouseAnalog.y = -currentMousePos.y / 12f;
				
				if (Input.GetKey (KeyCode.Q) || Input.GetKey (KeyCode.A))
				{
					if (Input.GetKey (KeyCode.LeftShift))
						XAxis_Char = -1;
					else if (InCar)
						XAxis_Char = -0.8f;
					else
						XAxis_Char = -0.5f;
				}
				if (Input.GetKey (KeyCode.S))
				{
					if (Input.GetKey (KeyCode.LeftShift))
						YAxis_Char = 1;
					else if (InCar)
						YAxis_Char = 0.8f;
					else
						YAxis_Char = 0.5f;
				}
				if (Input.GetKey (KeyCode.D))
				{
					if (Input.GetKey (KeyCode.LeftShift))
						XAxis_Char = 1;
					else if (InCar)
						XAxis_Char = 0.8f;
					else
						XAxis_Char = 0.5f;
				}
				
				
				// On each axis the larger magnitude of stick and mouse wins; e.g. stick 0.3 and
				// mouse −0.5 gives −0.5.
				float xInput = rotateAnalog.x;
				if (Mathf.Abs (mouseAnalog.x) > Mathf.Abs (rotateAnalog.x))
					xInput = mouseAnalog.x;
				
				float yInput = rotateAnalog.y;
				if (Mathf.Abs (mouseAnalog.y) > Mathf.Abs (rotateAnalog.y))
					yInput = mouseAnalog.y;
				
		        XAxis_Cam = xInput;
		        YAxis_Cam = yInput;
			}
			if (PersoID == 2)
			{
				GroundMat.SetVector ("_Player2", transform.position);
				XAxis_Cam = Input.GetAxis("R_XAxis_2");
				YAxis_Cam = Input.GetAxis("R_YAxis_2");
				XAxis_Char = Input.GetAxis("L_XAxis_2");
				YAxis_Char = Input.GetAxis("L_YAxis_2");
				Key_Jump = Input.GetButton("A_2");
				// Player 2's action uses GetButtonDown, so it is true only on the press frame.
				Key_Action = Input.GetButtonDown("X_2");
			}
		}
		
		// UPDATE BEHAVIOUR
		if (!InCar)
		{
			// Wraps the player across a 10000-unit world at all four edges: past ±5000 on x or z it
			// jumps 10000 back the other way.
			if (transform.position.x < -5000)
				transform.position += Vector3.right * 10000;
			if (transform.position.z > 5000)
				transform.position -= Vector3.forward * 10000;
			
			if (transform.position.x > 5000)
				transform.position -= Vector3.right * 10000;
			if (transform.position.z < -5000)
				transform.position += Vector3.forward * 10000;
			
			Blob.renderer.enabled = true;
			MoveVector = Vector3.zero;
			// Camera forward and right are flattened to the ground plane. A magnitude above 0.8 is
			// doubled: diagonal walking at 0.5 gives about 0.71 (kept), while Shift at 1 gives 2.
			if (YAxis_Char != 0)
				MoveVector -= new Vector3 (Camera.forward.x, 0,Camera.forward.z).normalized * YAxis_Char;
			if (XAxis_Char != 0)
				MoveVector += new Vector3 (Camera.right.x, 0, Camera.right.z).normalized * XAxis_Char;
			if (MoveVector.magnitude > 0.8f)
				MoveVector *= 2f;
			
			// Horizontal velocity is replaced every frame, and vertical velocity is kept so that
			// gravity and jumps carry on.
			rigidbody.velocity = MoveVector * Time.fixedDeltaTime * 100 + new Vector3 (0, rigidbody.velocity.y, 0);
			
			// SLIDE TO FINAL DIR
			if (MoveVector != Vector3.zero)
			{
				// Child 2's emission flag also drives the footstep volume later in Update.
				transform.GetChild (2).GetComponent<ParticleSystem>().enableEmission = true;
				WalkForce = Mathf.Min (1f, WalkForce + Time.deltaTime);
				// Turns smoothly when the new direction is within 90° of the current facing;
				// larger changes snap at once.
				if (Vector3.Angle (MoveVector, anim.transform.parent.forward) < 90)
					anim.transform.parent.forward = Vector3.Lerp (anim.transform.parent.forward, MoveVector, Time.deltaTime * 10f);
				else
					anim.transform.parent.forward = MoveVector;
			}
			else
			{
				WalkForce = Mathf.Max (0f, WalkForce - Time.deltaTime * 2f);
				transform.GetChild (2).GetComponent<ParticleSystem>().enableEmission = false;
			}
			
			Debug.DrawLine (transform.position + Vector3.up * 0.7f, transform.position - Vector3.up * 0.1f);
			Ray ray0 = new Ray (transform.position + Vector3.up * 0.7f, Vector3.down);
			RaycastHit hit0;
			// Puts the Blob copy on the ground below, facing the surface normal and lifted 0.01
			// along it.
			if (Physics.Raycast (ray0, out hit0, 100f))
			{
				Blob.position = hit0.point;
				Blob.forward = hit0.normal;
				Blob.position += Blob.forward * 0.01f;
			}
			
			Ray ray1 = new Ray (transform.position + Vector3.up * 1.0f, Vector3.down);
			RaycastHit hit1;
			// Ground check: the ray starts 1 unit up and is 1.4 long, so it reaches 0.4 below the
			// feet.
			if (Physics.Raycast (ray1, out hit1, 1.4f))
			{
				// Pitch runs from 0.7 at rest to 1.7 at a MoveVector magnitude of 2.
				audio.pitch = MoveVector.magnitude / 2f + 0.7f;
				Debug.DrawLine (ray1.origin, hit1.point, Color.red);
				if (!anim.IsPlaying ("Anim_JumpStart"))
				{
					// A jump needs a fresh press and no JumpStart already playing; it adds 6
					// units/s upward.
					if (Key_Jump && !Prev_Jump)
					{
						rigidbody.velocity += Vector3.up * 6f;
						anim.Play ("Anim_JumpStart");
					}
					else if (MoveVector == Vector3.zero)
					{
						if (!anim.IsPlaying ("Anim_Idle"))
							anim.CrossFade ("Anim_Idle", 0.1f);
					}
					else
					{
						// Below 0.8 the walk animation is sped up by the curve; above it the run
						// animation plays.
						if (MoveVector.magnitude < 0.8f)
						{
							if (!anim.IsPlaying ("Anim_Walk"))
								anim.CrossFade ("Anim_Walk", 0.1f);
							anim ["Anim_Walk"].speed = 1 + WalkSpeed.Evaluate (MoveVector.magnitude);
						}
						else
						{
							if (!anim.IsPlaying ("Anim_Run"))
								anim.CrossFade ("Anim_Run", 0.1f);
						}
					}
				}
			}
			else
			{
				Debug.DrawLine (ray1.origin, ray1.origin + ray1.direction, Color.red);
				// In the air, the fall animation starts only while descending, and footstep audio
				// is cut.
				if (!anim.IsPlaying ("Anim_Fall") && rigidbody.velocity.y < 0)
					anim.Play ("Anim_Fall");
				audio.volume = 0f;
			}
		}
		else
		{
			// Distance moved since last frame while riding.
			vitesseDeplacementCar = Vector3.Distance(transform.position, lastPosition);
			lastPosition = transform.position;
			transform.GetChild (2).GetComponent<ParticleSystem>().enableEmission = false;
			WalkForce = Mathf.Max (0f, WalkForce - Time.deltaTime * 2f);
			if (!rigidbody.isKinematic)
				rigidbody.velocity = Vector3.zero;
			
			if (CarSeat == 0)
			{
				// Driver only: a fresh action or E press on a grounded car pushes it up and plays
				// the horn.
				if (Key_Action || Input.GetKeyDown (KeyCode.E))
				{
					if (!Prev_Action && MyCar.GetComponent<Script_Voiture>().Grounded)
					{
						MyCar.rigidbody.AddForce (Vector3.up * 120f);
						Sound.Manager.Klaxon.Play (Vector3.zero);
					}
				}
				
				
				if (XAxis_Char == 0)
				{
					if (!anim.IsPlaying ("Anim_DriveForward"))
						anim.CrossFade ("Anim_DriveForward", 0.1f);
				}
				else if (XAxis_Char < 0)
				{
					if (!anim.IsPlaying ("Anim_DriveLeft"))
						anim.Play ("Anim_DriveLeft");
				}
				else
				{
					if (!anim.IsPlaying ("Anim_DriveRight"))
						anim.Play ("Anim_DriveRight");
				}
			}
			else
			{
				if (!anim.IsPlaying ("Anim_DrivePassenger"))
					anim.Play ("Anim_DrivePassenger");
			}
			
			// Only seat 0 steers; the throttle is −YAxis_Char so that forward input is positive.
			if (CarSeat == 0)
				MyCar.GetComponent<Script_Voiture>().Drive (-YAxis_Char, XAxis_Char);
			
			// Eases the model back to a neutral car-local orientation.
			anim.transform.parent.localRotation = Quaternion.Lerp
			(
				anim.transform.parent.localRotation,
				Quaternion.Euler(Vector3.zero),
				Time.deltaTime * 10f
			);
			
			Blob.renderer.enabled = false;
		}
		
		// Footstep volume fades toward 0.3 at 2 per second while emission is on, and toward 0
		// otherwise.
		if (transform.GetChild (2).GetComponent<ParticleSystem>().enableEmission)
			audio.volume = Mathf.Min (0.3f, audio.volume + Time.deltaTime * 2f);
		else
			audio.volume = Mathf.Max (0f, audio.volume - Time.deltaTime * 2f);
		
		if (InCar)
			CarCam = Mathf.Min (1f, CarCam + Time.deltaTime * 3f);
		else
			CarCam = Mathf.Max (0f, CarCam - Time.deltaTime * 3f);
		
		//Maj Camera
		if (Mathf.Abs (XAxis_Cam) > 0.2f)
			CameraAngY = (CameraAngY + 360 + Time.deltaTime * XAxis_Cam * 160f) % 360;
		
		if (Mathf.Abs (YAxis_Cam) > 0.2f)
		{
			float prev = CameraAngZ;
			
			CameraAngZ = (CameraAngZ + 360 + Time.deltaTime * YAxis_Cam * 160f) % 360;
			
			// Pitch clamp: when the previous value is above 180 and input lowers it, it stops at
			// minC; when it is below 180 and rising, it stops at 45. E.g. 305 with −1 input over
			// 0.1 s gives 289, clamped to 300.
			float minC = 300;
			if (InCar)
				minC = 345;
			
			if (prev > 180 && YAxis_Cam < 0)
				CameraAngZ = Mathf.Max (minC, CameraAngZ);
			if (prev < 180 && YAxis_Cam > 0)
				CameraAngZ = Mathf.Min (45, CameraAngZ);
		}
		
		// Pitch 300–360 maps to 0–1 on the curve. A smaller multfeet shrinks the offset, pulls the
		// camera 0.4 forward and widens the FOV from 33 toward 63.
		float multfeet = 1f;
		if (CameraAngZ >= 300)
			multfeet = CamMultFeet.Evaluate ((CameraAngZ - 300) / 60f);
		
		// The offset is rotated by pitch first, then by yaw below, so it orbits the character.
		Camera.localPosition = Quaternion.Euler (
				Vector3.right * CameraAngZ
			) * new Vector3(
				CameraVector.x * (0.7f + multfeet * 0.3f),
				CameraVector.y * multfeet,
				CameraVector.z * multfeet
			);
		
		
		Camera.localPosition = Quaternion.Euler (
				Vector3.up * CameraAngY
			) * Camera.localPosition;
		
		Camera.localPosition +=	Vector3.up * 0.25f -
			Quaternion.Euler (
				Vector3.up * CameraAngY
			) * Vector3.forward * 0.4f * (1f - multfeet);
		
		Camera.GetComponent<Camera>().fieldOfView = 33f + (1f - multfeet) * 30;
		
		// Reset to the base rotation, then apply pitch and then yaw, mirroring the position.
		Camera.localRotation = CamRot;
		
		Camera.localRotation = Quaternion.Euler (
				Vector3.right * CameraAngZ
			) * Camera.localRotation;
		
		Camera.localRotation = Quaternion.Euler (
				Vector3.up * CameraAngY
			) * Camera.localRotation;
		
		// The phase advances at 4 rad/s. Vertical bob is ±0.05·WalkForce, and the yaw and tilt
		// sway run at double frequency, a quarter cycle apart.
		CamAngleWalk = (CamAngleWalk + Time.deltaTime * 4) % (Mathf.PI * 2);
		Camera.position += Vector3.up * Mathf.Sin (CamAngleWalk) * 0.05f * WalkForce;
		
		Camera.RotateAround (
			Camera.position,
			Camera.up,
			Mathf.Sin (CamAngleWalk * 2) * WalkForce * 1f
		);
		
		Camera.RotateAround (
			Camera.position,
			Camera.right,
			Mathf.Sin (CamAngleWalk * 2 + Mathf.PI/2) * WalkForce * 1f
		);
		
		
		// The talk view ramps in over one second. Talking is reset to false at the end of Update,
		// so it has to be set again every frame to hold.
		if (Talking)
			LookAtTalk = Mathf.Min (1f, LookAtTalk + Time.deltaTime);
		else
			LookAtTalk = Mathf.Max (0f, LookAtTalk - Time.deltaTime);
		if (LookAtTalk > 0f)
		{
			Debug.DrawLine (TalkLookFrom, TalkLookAt, Color.red);
			Camera.position = Vector3.Lerp (
				Camera.position,
				TalkLookFrom,
				CamMoveCurve.Evaluate (LookAtTalk)
			);
			Camera.forward = Vector3.Lerp (
				Camera.forward,
				(TalkLookAt - TalkLookFrom),
				CamMoveCurve.Evaluate (LookAtTalk)
			);
		}
		
		// The shoulder pose is saved only on foot, so the blend to the car view starts from the
		// pose at boarding.
		if (!InCar)
		{
			LastCamShoulder = Camera.position;
			LastCamShoulderForward = Camera.forward;
		}
		
		// MyCar stays set after leaving, so the view keeps blending toward the car camera while
		// CarCam decays back to 0.
		if (MyCar != null)
		{
			
			Camera.position = LastCamShoulder;
			Camera.forward = LastCamShoulderForward;
			
			// Car orbit: yaw turned 180, pitch halved; e.g. CameraAngZ 330 gives 150/2 − 90 =
			// −15°. Distance is 6·DrivercamPos.z back and 1.5·DrivercamPos.y up.
			Vector3 CamDriverPos =
				MyCar.position
				+ Quaternion.Euler (Vector3.up * (CameraAngY + 180)) *
				Quaternion.Euler (Vector3.right * ((((CameraAngZ + 180) % 360) / 2f) - 90)) *
				(
					-Vector3.forward * 6f * DrivercamPos.z +
					Vector3.up * 1.5f * DrivercamPos.y
				)
				;
			
			Vector3 CamDriverLook =
				MyCar.position + Vector3.up
				- CamDriverPos;
			
			Camera.position = Vector3.Lerp (
				Camera.position,
				CamDriverPos,
				CamMoveCurve.Evaluate (CarCam)
			);
			Camera.forward = Vector3.Lerp (
				Camera.forward,
				(
					CamDriverLook
				),
				CamMoveCurve.Evaluate (CarCam)
			);
		}
		
		// FOV narrows toward 20 as the car weight rises.
		Camera.GetComponent<Camera>().fieldOfView =
			Mathf.Lerp (
				Camera.GetComponent<Camera>().fieldOfView,
				20f,
				CamMoveCurve.Evaluate (CarCam)
			);
		
		// Chooses the nearest empty seat by its world position; bestIdx stays −1 when every seat
		// is taken.
		if (NearCar != null && !InCar)
		{
			Script_Voiture car = NearCar.GetComponent<Script_Voiture>();
			
			float bestDist = 999999f;
			int bestIdx = -1;
			
			Debug.DrawLine (
				transform.position,
				transform.position + Vector3.up * 4f,
				Color.blue
			);
			
			for (int i = 0; i < car.Passengers.Length; i++)
			{
				if (Vector3.Distance (
					transform.position,
					NearCar.TransformPoint (car.SeatsPos[i])
				)
				< bestDist && car.Passengers[i] == null)
				{
					bestIdx = i;
					bestDist = Vector3.Distance (
						transform.position,
						NearCar.TransformPoint (car.SeatsPos[i])
					);
				}
			}
			
			if (bestIdx == -1)
			{
				string txt = "Car full.";
				Interactext.GetComponent<TextMesh>().text = txt;
				Interactext.GetChild (0).GetComponent<TextMesh>().text = txt;
			}
			else
			{
				string txt = "Car full";
				if (bestIdx == 0)
					txt = "Drive";
				if (bestIdx == 1)
					txt = "Sit";
				if (bestIdx == 2)
					txt = "Sit";
				if (bestIdx == 3)
					txt = "Sit";
				
				// A car tilted 70° or more from upright gets a flip prompt instead of a seat.
				if (Vector3.Angle (NearCar.up, Vector3.up) >= 70)
					txt = "Flip the car";
				
				Interactext.GetComponent<TextMesh>().text = txt;
				Interactext.GetChild (0).GetComponent<TextMesh>().text = txt;
				
				
				// Boarding needs a fresh jump press and CarCam fully back at 0.
				if (Key_Jump && !Prev_Jump && CarCam == 0f)
				{
					if (Vector3.Angle (NearCar.up, Vector3.up) < 70)
					{
						LastCamShoulder = Camera.position;
						LastCamShoulderForward = Camera.forward;
						Sound.Manager.DoorOpen.Play (Vector3.zero);
						
						if (bestIdx == 0)
						{
							car.Driver = transform;
							Sound.Manager.Demarrage.Play (Vector3.zero);
						}
						else
						{
							Sound.Manager.Beltclick.Play (Vector3.zero);
						}
						
						// The seat is registered and the character parented before
						// UsePhysic(false), which does not touch the parent.
						car.Passengers[bestIdx] = transform;
						CarSeat = bestIdx;
						InCar = true;
						Driver = true;
						MyCar = car.transform;
						transform.parent = MyCar;
						UsePhysic (false);
						transform.localRotation = Quaternion.Euler (Vector3.zero);
					}
					else
					{
						// On a tipped car, jump pushes it up and applies torque about world X.
						NearCar.rigidbody.AddForce (Vector3.up * 400);
						NearCar.rigidbody.AddTorque (Vector3.right * 600f);
					}
				}
			}
		}
		else
		{
			string txt = string.Empty;
			Interactext.GetComponent<TextMesh>().text = txt;
			Interactext.GetChild (0).GetComponent<TextMesh>().text = txt;
			
			// Jump while seated exits: the car sound starts if the car moves faster than 4 and is
			// silent, the seat (and driver for seat 0) is freed, physics is restored (which also
			// unparents), and facing is levelled.
			if (Key_Jump && !Prev_Jump && InCar)
			{
				if (MyCar.rigidbody.velocity.magnitude > 4f && !MyCar.GetComponent<AudioSource>().isPlaying)
				{
					MyCar.GetComponent<AudioSource>().Play ();
				}
				Sound.Manager.DoorClose.Play (Vector3.zero);
				MyCar.GetComponent<Script_Voiture>().Passengers[CarSeat] = null;
				if (CarSeat == 0)
					MyCar.GetComponent<Script_Voiture>().Driver = null;
				UsePhysic(true);
				InCar = false;
				transform.forward = new
					Vector3 (transform.forward.x, 0, transform.forward.z).normalized;
			}
		}
		
		if (InCar && Driver)
		{
			// Each frame closes a tenth of the gap to the seat; e.g. 1 unit away moves 0.1,
			// leaving 0.9.
			transform.localPosition += (MyCar.GetComponent<Script_Voiture>().SeatsPos[CarSeat] - transform.localPosition) / 10f;
		}
		
		Talking = false;
		
		if (controller.DayTime > 0.67f && controller.DayTime < 0.82f && transform.GetChild(2).GetComponent<ParticleSystem>().enableEmission == true)
		{
			transform.GetChild(2).GetComponent<ParticleSystem>().enableEmission = false;
		}
	}
	
	void LateUpdate ()
	{
		// LateUpdate runs after all Updates, so this copies the camera's final rotation for the
		// frame.
		CameraBack.rotation = Camera.rotation;
	}
	
	public void OnTriggerStay (Collider col)
	{
		// Only a car with no driver becomes NearCar; leaving any car-tagged trigger clears it.
		if (col.tag == "Voiture" && col.GetComponent<Script_Voiture>().Driver == null)
		{
			NearCar = col.transform;
		}
	}
	
	public void OnTriggerExit (Collider col)
	{
		if (col.tag == "Voiture")
		{
			NearCar = null;
		}
	}
	
	/// <summary>
	/// Enabling physics also detaches the character from its parent; disabling leaves the parent as
	/// it is.
	/// </summary>
	public void UsePhysic (bool use)
	{
		if (!use)
		{
			collider.enabled = false;
			rigidbody.isKinematic = true;
			rigidbody.useGravity = false;
		}
		else
		{
			collider.enabled = true;
			transform.parent = null;
			rigidbody.isKinematic = false;
			rigidbody.useGravity = true;
		}
	}
	
	/// <summary>
	/// Runs the same exit sequence as a jump from the car, then drops the character at a random x
	/// and z within ±3000, at height 200.
	/// </summary>
	public void Teleport ()
	{
		if (InCar)
		{
			if (MyCar.rigidbody.velocity.magnitude > 4f && !MyCar.GetComponent<AudioSource>().isPlaying)
			{
				MyCar.GetComponent<AudioSource>().Play ();
			}
			Sound.Manager.DoorClose.Play (Vector3.zero);
			MyCar.GetComponent<Script_Voiture>().Passengers[CarSeat] = null;
			if (CarSeat == 0)
				MyCar.GetComponent<Script_Voiture>().Driver = null;
			UsePhysic(true);
			InCar = false;
			transform.forward = new
				Vector3 (transform.forward.x, 0, transform.forward.z).normalized;
		}
		transform.position = new Vector3 (Random.Range (-3000f, 3000f), 200, Random.Range (-3000f, 3000f));
	}
}
