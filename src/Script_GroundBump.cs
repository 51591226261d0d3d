/*
 * Turns a mesh into a random mound when Script_Ground calls Init after setting Flat and middle.
 * With hauteur of 10–100 (100–200 when Flat), the bump is destroyed within hauteur·6·√2 of middle,
 * e.g. 50 gives about 424 units; otherwise it is reshaped and given a MeshCollider.
 */
using UnityEngine;

public class Script_GroundBump : MonoBehaviour {

	public Vector3 middle;
	public bool Flat;

	// Use this for initialization
	public void Init () {

		float hauteur = Random.Range(10f,100f);
		if(Flat) hauteur = Random.Range(100f,200f);

		if(Vector3.Distance(transform.position,middle) < hauteur*6*Mathf.Sqrt(2))
		{
			Destroy(gameObject);
		}
		else
		{
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			Vector3[] vertices = mesh.vertices;
			for(int i = 0;i<vertices.Length;i++)
			{
				float fla = 1;
				if(Flat) fla = 0.1f;
				// Random height 0–4 (times 0.1 when Flat), fading linearly to zero at horizontal
				// distance 5; the next loop scales all axes by hauteur.
				vertices[i] = new Vector3(vertices[i].x,Random.Range(0.0f,4.0f)*fla*(1-Mathf.Clamp01(Vector2.Distance(Vector2.zero,new Vector2(vertices[i].x,vertices[i].z)/5))),vertices[i].z);
			}
			for(int i = 0;i<vertices.Length;i++)
			{
				vertices[i] = new Vector3(vertices[i].x*hauteur,vertices[i].y*hauteur,vertices[i].z*hauteur);
			}
			GetComponent<MeshFilter>().mesh.vertices = vertices;
			GetComponent<MeshFilter>().mesh.RecalculateNormals();
			GetComponent<MeshFilter>().mesh.RecalculateBounds();

			gameObject.AddComponent<MeshCollider>();
			GetComponent<MeshCollider>().sharedMesh = GetComponent<MeshFilter>().mesh;
		}
	}
}
