/*
 * Builds one lightning bolt as a list of main points, then destroys its own object. Start picks a
 * start above one of the two characters and walks a jittered path downward for up to 20 steps. The
 * walk ends early when it snaps onto a character or crosses layer-8 geometry. Each point is pushed
 * outside a 40-unit radius around the Houses listed by Script_Ground, and nombreTraits tracers all
 * receive the same point list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Script_Eclair : MonoBehaviour {

	public GameObject traceur;

	private int nbrGrosPoints;
	public GameObject GrosPoint;

	private List<Vector3> listePointsPrincipaux = new List<Vector3>();

	private int nombreTraits;

	// Use this for initialization
	void Start () {

		nombreTraits=2;

		InitTracePrincipal();
		Destroy(gameObject);
	}

	private void InitTracePrincipal()
	{
		Vector3 pos;
		bool touchesSol =false;
		// Range(0,3) > 2 gives a one-in-three chance of starting 200 units straight above a
		// character; otherwise the start is 600 units above a character, offset by up to 600 on x
		// and z.
		if(Random.Range(0.0f,3.0f) > 2.0f)
		{
			if(Random.Range(0.0f,2.0f) > 1.0f)
			{
				pos = GameObject.Find("Perso1").transform.position;
				pos.y += 200.0f;
			}
			else
			{
				pos = GameObject.Find("Perso2").transform.position;
				pos.y += 200.0f;
			}
		}
		else
		{
			Vector3 depart = GameObject.Find("Perso1").transform.position;
			if(Random.Range(0.0f,2.0f) > 1.0f)
			{
				depart = GameObject.Find("Perso2").transform.position;
			}
			pos = depart + new Vector3(Random.Range(-600.0f,600.0f),600.0f,Random.Range(-600.0f,600.0f));
		}


		transform.position = pos;
		
		Vector3 pointDepart = transform.position;
		listePointsPrincipaux.Add(pointDepart);
		
		nbrGrosPoints = 20;

		Vector3 pointActuel = listePointsPrincipaux[0];
		for(int i = 0;i<nbrGrosPoints;i++)
		{
			Vector3 newPoint = pointActuel;
			float decr = Random.Range(20.0f,30.0f);
			newPoint.y -= decr;
			Vector3 saveNewPoint = newPoint;

			// The bound Random.Range(1,3) is redrawn at every check of the condition, so the
			// number of 5-to-20-unit random offsets varies per step.
			for(int i2 = 0;i2<Random.Range(1,3);i2++)
			{
				newPoint += (Random.onUnitSphere * Random.Range(5.0f,20.0f));
			}

			if(newPoint.y > saveNewPoint.y)
			{
				newPoint.y -= Random.Range(10.0f,20.0f);
			}

			if(Random.Range(0.0f,3.0f) > 2.0f)
			{
				newPoint.x += Random.Range(-50.0f,50.0f);
				newPoint.z += Random.Range(-50.0f,50.0f);
			}

			bool STRIKE = false;

			// Near both characters, one is picked at even odds and the point snaps to it with 90
			// percent chance; the single-character branches also require UnderAbri to be false.
			if(Vector3.Distance(newPoint,
			                 GameObject.Find("Perso1").transform.position) < 40.0f
			   && Vector3.Distance(newPoint,
			                    GameObject.Find("Perso2").transform.position) < 40.0f)
			{

				if(Random.Range(0.0f,2.0f) > 1.0f)
				{
					if(Random.Range(0.0f,10.0f) < 9.0f)
					{
						newPoint = GameObject.Find("Perso1").transform.position;
						STRIKE = true;
						touchesSol=true;
					}
				}
				else
				{
					if(Random.Range(0.0f,10.0f) < 9.0f)
					{
						newPoint = GameObject.Find("Perso2").transform.position;
						STRIKE = true;
						touchesSol=true;
					}
				}
			}
			else 
			if(Vector3.Distance(newPoint,
			                 GameObject.Find("Perso1").transform.position) < 40.0f
			   && !GameObject.Find("Perso1").GetComponent<Script_Perso>().UnderAbri)
			{

				if(Random.Range(0.0f,10.0f) < 9.0f)
				{
					newPoint = GameObject.Find("Perso1").transform.position;
					STRIKE = true;
					touchesSol=true;
				}
			}
			else
			if(Vector3.Distance(newPoint,
			                 GameObject.Find("Perso2").transform.position) < 40.0f
			   && !GameObject.Find("Perso2").GetComponent<Script_Perso>().UnderAbri)
			{
				if(Random.Range(0.0f,10.0f) < 9.0f)
				{
					newPoint = GameObject.Find("Perso2").transform.position;
					STRIKE = true;
					touchesSol=true;
				}
			}


			if(!STRIKE)
			{

				Ray ray = new Ray(pointActuel,Vector3.Normalize(newPoint - pointActuel) *100);
				RaycastHit rayH;
				// Layer 8 only; the ray covers just the segment to the new point, so a hit ends
				// the bolt at the hit point.
				int mask = 1 << 8;
				if(Physics.Raycast(ray.origin,ray.direction,out rayH,Vector3.Distance(newPoint,pointActuel),mask))
				{
					newPoint = rayH.point;

					foreach(var h in Script_Ground.instance.Houses)
					{
						// A point closer than 40 to a house moves radially out to exactly 40, e.g.
						// 10 units east becomes 40 east; houses are checked in list order.
						if(Vector3.Distance(h.position,newPoint) < 40f) newPoint = h.position + Vector3.Normalize(newPoint-h.position)*40f;
					}

					listePointsPrincipaux.Add(newPoint);
					break;
				}
				else
				{

					foreach(var h in Script_Ground.instance.Houses)
					{
						if(Vector3.Distance(h.position,newPoint) < 40f) newPoint = h.position + Vector3.Normalize(newPoint-h.position)*40f;
					}

					listePointsPrincipaux.Add(newPoint);
				}
				pointActuel = newPoint;
			}
			else
			{

				foreach(var h in Script_Ground.instance.Houses)
				{
					if(Vector3.Distance(h.position,newPoint) < 40f) newPoint = h.position + Vector3.Normalize(newPoint-h.position)*40f;
				}

				listePointsPrincipaux.Add(newPoint);
				break;
			}
		}



		for(int i = 0;i<nombreTraits;i++)
		{
			GameObject tmp = Instantiate(traceur,Vector3.zero,Quaternion.identity) as GameObject;
			Script_TraceEclair traceEclair = tmp.GetComponent<Script_TraceEclair>();
			if(i == 0)
			{
				traceEclair.InitPath(true,listePointsPrincipaux,true);
			}
			else
			{
				traceEclair.InitPath(true,listePointsPrincipaux,false);
			}
			if(traceEclair.isExplose)
			{
				traceEclair.toucheSol=touchesSol;
			}
		}
	}

	private void DebugGrosPoint(Vector3 po)
	{
		Instantiate(GrosPoint,po,Quaternion.identity);
	}

	void Update () {

	}
}
