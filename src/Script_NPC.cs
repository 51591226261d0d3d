/*
 * Starts the Anim_Idle clip on the assigned Animation when the object starts.
 */
using UnityEngine;

public class Script_NPC : MonoBehaviour {


	public Animation anim;

	void Start () {
		anim.Play("Anim_Idle");
	}
	
	void Update () {
	
	}
}
