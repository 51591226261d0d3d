using UnityEngine;

public class Script_SoundEffect : MonoBehaviour {

	public bool soundplay = true;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Goes back to the shared pool once, when its sound ends; soundplay blocks adding it
		// again.
		if (!audio.isPlaying && soundplay)
		{
			soundplay = false;
			Sound.Manager.Soundprefabs.Add(transform);
		}
	}
}
