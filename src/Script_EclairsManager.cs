/*
 * While stormMode is on, counts timeBeforeEclair down each frame and, when it reaches zero, spawns
 * one lightning prefab and draws a new delay between 0 and timeMaxBeforeEclair seconds.
 */
using UnityEngine;

public class Script_EclairsManager : MonoBehaviour {

	public bool stormMode;

	public GameObject prefabEclair;
	private float timeBeforeEclair = 1.0f;
	private float timeMaxBeforeEclair = 1.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(stormMode)
		{
			timeBeforeEclair -= Time.deltaTime;
			if(timeBeforeEclair <= 0.0f)
			{
				timeBeforeEclair = Random.Range(0.0f,timeMaxBeforeEclair);
				GenerateEclair();
			}
		}
	}

	private void GenerateEclair()
	{
		Instantiate(prefabEclair,Vector3.zero,Quaternion.identity);
	}
}
