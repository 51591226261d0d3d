/*
 * Generates the play area once in Start and exposes itself through the static instance so other
 * scripts can read Houses. Order matters: the base mesh is flattened first, then the start house,
 * shelter and car, then random cars that may move the two characters. Only then come ground bumps,
 * culled around the characters' final midpoint. Houses, angels and rocks are placed afterwards by
 * rays cast straight down, so they land on bumps as well.
 */
using UnityEngine;
using System.Collections.Generic;

public class Script_Ground : MonoBehaviour {

	public static Script_Ground instance;

	public Transform GroundBump;
	public Transform Rock;
	public Transform House;
	public Transform Refuge;
	public Transform Car;
	public Transform Ange;

	public List<Transform> Houses = new List<Transform>();
	public List<Transform> Cars = new List<Transform>();
	public List<Transform> Anges = new List<Transform>();


	public bool QuickGen;


	public Transform Perso1;
	public Transform Perso2;

	// Use this for initialization
	void Start () {
	
		instance = this;

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		for(int i = 0;i<vertices.Length;i++)
		{
			// Stretches the mesh 1000 times on x and z and sets every height to zero, since
			// Random.Range(0f,0f) returns 0.
			vertices[i] = new Vector3(vertices[i].x*1000,Random.Range(0f,0f),vertices[i].z*1000);
		}
		GetComponent<MeshFilter>().mesh.vertices = vertices;
		GetComponent<MeshFilter>().mesh.RecalculateNormals();
		GetComponent<MeshFilter>().mesh.RecalculateBounds();


		bool housePlaced = false;
		// Retries random drops until a ray hits something; rays start at height 5000 (4000 plus
		// 1000) and reach 10000 units down.
		while(!housePlaced)
		{
			Ray ray = new Ray(new Vector3(Random.Range(-2000f,2000f),4000,Random.Range(-2000f,2000f))+Vector3.up*1000,-Vector3.up);
			RaycastHit rayH;
			if(Physics.Raycast(ray,out rayH,10000))
			{
				Transform tmp = (Transform)Instantiate(House);
				Houses.Add(tmp);
				tmp.position = rayH.point - Vector3.up*1f;
				tmp.RotateAround(tmp.position,Vector3.up,90f);
				housePlaced=true;
				// Both characters stand 1.2 units to the house's left, one unit either side along
				// its forward axis, raised 1.5.
				Perso1.position = tmp.position+tmp.right*-1.2f+tmp.forward*1f+tmp.up*1.5f;
				Perso2.position = tmp.position+tmp.right*-1.2f-tmp.forward*1f+tmp.up*1.5f;


				Ray ray2 = new Ray(ray.origin-tmp.right*15f+tmp.forward*10f,-Vector3.up);
				RaycastHit rayH2;
				if(Physics.Raycast(ray2,out rayH2,10000))
				{
					Transform tmp2 = (Transform)Instantiate(Refuge);
					Houses.Add(tmp2);
					tmp2.position = rayH2.point-Vector3.up*1f;
					// Faces the shelter toward the house on the horizontal plane only, then tips
					// it -90 degrees about its right axis.
					tmp2.forward = new Vector3((tmp.position-tmp2.position).x,0,(tmp.position-tmp2.position).z);
					tmp2.RotateAround(tmp2.position,tmp2.right,-90);


					Cars.Add((Transform)Instantiate(Car));
					Cars[0].position = tmp2.position+tmp2.up*-2f+tmp2.forward*3.2f;
					Cars[0].rotation = Quaternion.LookRotation(-tmp2.up,tmp2.forward);
				}
			}
		}



		for(int i = 0;i<30;i++)
		{
			Ray ray = new Ray(new Vector3(Random.Range(-5000f,5000f),1000,Random.Range(-5000f,5000f))+Vector3.up*1000,-Vector3.up);
			RaycastHit rayH;
			if(Physics.Raycast(ray,out rayH,2000))
			{
				// One chance in three per hit moves both characters 10 units apart beside that
				// car, so the last such car sets their start.
				if(Random.Range(0,3)==0)
				{
					Perso1.position = rayH.point + Vector3.right*5f + Vector3.up*3f;
					Perso2.position = rayH.point - Vector3.right*5f + Vector3.up*3f;
				}

				Cars.Add((Transform)Instantiate(Car));
				Cars[Cars.Count-1].position = rayH.point + Vector3.up*15f;
				Cars[Cars.Count-1].RotateAround(Cars[Cars.Count-1].position,Vector3.up,Random.Range(0,360f));
			}
		}

		// Midpoint of the characters' final positions; each bump is destroyed if it lies within
		// its own size-based radius of this point.
		Vector3 middle = (Perso1.position + Perso2.position )/2;
		for(int i = 0;i<100;i++)
		{
			Transform tmp = (Transform)Instantiate(GroundBump);
			Vector3 pos = new Vector3(Random.Range(-5000f,5000f),0f,Random.Range(-5000f,5000f));
			tmp.position = pos;
			if(Random.Range(0,4)==0)
			{
				tmp.GetComponent<Script_GroundBump>().Flat=true;
			}
			tmp.GetComponent<Script_GroundBump>().middle = middle;
			tmp.GetComponent<Script_GroundBump>().Init();
			tmp.parent = transform;
		}

		for(int i = 0;i<50;i++)
		{
			// Rays start at height 2000 and are exactly long enough to reach height 0.
			Ray ray = new Ray(new Vector3(Random.Range(-5000f,5000f),1000,Random.Range(-5000f,5000f))+Vector3.up*1000,-Vector3.up);
			RaycastHit rayH;
			if(Physics.Raycast(ray,out rayH,2000))
			{
				Houses.Add((Transform)Instantiate(House));
				Houses[Houses.Count-1].position = rayH.point - Vector3.up;
				Houses[Houses.Count-1].RotateAround(Houses[Houses.Count-1].position,Vector3.up,Random.Range(0,360f));
				Houses[Houses.Count-1].parent = transform;

				Transform tmpAnge = (Transform)Instantiate(Ange);
				tmpAnge.position = Houses[Houses.Count-1].position + new Vector3(0,2,0);
				tmpAnge.rotation = Houses[Houses.Count-1].rotation;
				tmpAnge.Rotate(Vector3.up,-80);

				Ray ray2 = new Ray(Houses[Houses.Count-1].position+new Vector3(Random.Range(-5f,5f),1000,Random.Range(-5f,5f))+Vector3.up*1000,-Vector3.up);
				RaycastHit rayH2;
				if(Physics.Raycast(ray2,out rayH2,2000))
				{
					Cars.Add((Transform)Instantiate(Car));
					Cars[Cars.Count-1].position = rayH2.point + Vector3.up*15f;
					Cars[Cars.Count-1].RotateAround(Cars[Cars.Count-1].position,Vector3.up,Random.Range(0,360f));
				}
			}
		}

		if(!QuickGen)
		{
			for(int i = 0;i<100;i++)
			{
				Vector3 pos = new Vector3(Random.Range(-5000f,5000f),0f,Random.Range(-5000f,5000f));

				for(int i2 = 0;i2<30;i2++)
				{
					Transform tmp = (Transform)Instantiate(Rock);
					tmp.position = pos+new Vector3(Random.Range(-400f,400f),0f,Random.Range(-400f,400f));
					Ray ray = new Ray(tmp.position+Vector3.up*1000,-Vector3.up);
					RaycastHit rayH;
					if(Physics.Raycast(ray,out rayH,2000))
					{
						tmp.position = rayH.point;
						Mesh rockMesh = tmp.GetComponent<MeshFilter>().mesh;
						Vector3[] rockVertices = rockMesh.vertices;
						for(int i3 = 0;i3<rockVertices.Length;i3++)
						{
							// Each vertex moves out along its normal by its own random 3 to 2000
							// units, and the collider is built from the deformed mesh.
							rockVertices[i3]+=Random.Range(3f,2000f)*rockMesh.normals[i3];
						}
						tmp.GetComponent<MeshFilter>().mesh.vertices = rockVertices;
						tmp.gameObject.AddComponent<MeshCollider>();
						tmp.GetComponent<MeshCollider>().sharedMesh = rockMesh;
						tmp.rotation = Quaternion.Euler(Random.insideUnitSphere*360);
					}
					// A rock whose ray misses keeps its position at height 0 but is still parented
					// to the ground.
					tmp.parent = transform;
				}
			}
		}



	}
	
	// Update is called once per frame
	void Update () {

		for(int i = 0;i<Cars.Count;i++) Debug.DrawLine(Cars[i].position,Cars[i].position+Vector3.up*100);
	}
}
