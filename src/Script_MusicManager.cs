/*
 * Mixes six music tracks each frame from the two characters' state. Tracks 1 and 2 take their
 * volume from smoothed walking and driving speed. The others fade on or off at 0.2 per second:
 * track 0 always on, 3 under shelter, 4 in storm mode, 5 while DayTime is between 0.6 and 0.82.
 */
using UnityEngine;

public class Script_MusicManager : MonoBehaviour {

	public AudioSource[] tracks;
	public float[] baseVolumes;
	private float[] volumes;
	private bool[] etats;
	private bool[] volumeSpecial;

	public GameObject perso1o;
	public GameObject perso2o;
	private Script_Perso perso1;
	private Script_Perso perso2;

	private float currentVitWalk;
	private float currentVitCar;

	void Start () {
	
		volumes = new float[6];
		etats = new bool[6];
		volumeSpecial = new bool[6];

		// tracks and baseVolumes need at least six entries; indices 1 and 2 are marked special so
		// UpdateVolumes skips their fade.
		for(int i = 0;i<6;i++)
		{
			tracks[i].volume=0;
			volumes[i]=0;
			etats[i]=false;
			volumeSpecial[i] = false;
			if(i==1 || i==2)
			{
				volumeSpecial[i] = true;
			}
		}
		etats[0]=true;

		perso1 = perso1o.GetComponent<Script_Perso>();
		perso2 = perso2o.GetComponent<Script_Perso>();
	}

	void Update () {
	
		UpdateEtatWander();
		UpdateEtatCar();
		UpdateVolumes();
		UpdateStorm();
		UpdateRefuge();
		UpdateMystic();
	}

	private void UpdateMystic()
	{
		if(Script_Controller.Instance.DayTime>0.6f
		   && Script_Controller.Instance.DayTime<0.82f)
		{
			etats[5]=true;
		}
		else
		{
			etats[5]=false;
		}
	}

	private void UpdateEtatWander()
	{
		float vit1 = perso1.MoveVector.magnitude;
		float vit2 = perso2.MoveVector.magnitude;

		if(perso1.InCar) vit1 = 0;
		if(perso2.InCar) vit2 = 0;

		float vit = Mathf.Max(vit1,vit2);

		// Closes 1/100 of the gap each frame, so smoothing speed depends on frame rate.
		currentVitWalk += (vit-currentVitWalk)/100;
		volumes[1] = currentVitWalk;
	}

	private void UpdateRefuge()
	{
		if(perso1.UnderAbri || perso2.UnderAbri)
		{
			etats[3]=true;
		}
		else
		{
			etats[3]=false;
		}
	}

	private void UpdateEtatCar()
	{
		float vitinsidemin = 0;
		float vitinside = 0;
		if(perso1.InCar || perso2.InCar)
		{
			// Sitting in a car keeps the car track at least at 0.15 even when stopped; with both
			// in cars the faster one counts.
			vitinsidemin = 0.15f;

			if(perso1.InCar && perso2.InCar)
			{
				vitinside = Mathf.Max(perso1.MyCar.rigidbody.velocity.magnitude,perso2.MyCar.rigidbody.velocity.magnitude);
			}
			else
			{
				if(perso1.InCar)
				{
					vitinside = perso1.MyCar.rigidbody.velocity.magnitude;
				}
				if(perso2.InCar)
				{
					vitinside = perso2.MyCar.rigidbody.velocity.magnitude;
				}
			}
		}
		else
		{
			vitinsidemin = 0;
			vitinside = 0;
		}

		if(vitinside < vitinsidemin)
		{
			vitinside = vitinsidemin;
		}


		currentVitCar += (vitinside-currentVitCar)/100;
		volumes[2] = currentVitCar;

	}

	private void UpdateStorm()
	{
		if(GameObject.Find("Controller").GetComponent<Script_EclairsManager>().stormMode)
		{
			etats[4]=true;
		}
		else
		{
			etats[4]=false;
		}
	}


	private void UpdateVolumes()
	{
		for(int i = 0;i<6;i++)
		{
			if(etats[i])
			{
				if(!volumeSpecial[i])
					volumes[i]+=Time.deltaTime*0.2f;
			}
			else
			{
				if(!volumeSpecial[i])
					volumes[i]-=Time.deltaTime*0.2f;
			}
			// Keeps every value in 0..1 before scaling by baseVolumes; a full fade from 0 to 1
			// takes 5 seconds.
			volumes[i]=Mathf.Clamp01(volumes[i]);

			tracks[i].volume = baseVolumes[i]*volumes[i];

		}
	}

}
