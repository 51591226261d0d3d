using UnityEngine;

public class CarFouScript : MonoBehaviour
{

	// Use this for initialization
	void    Start ()
	{
	
	}
	
	// Update is called once per frame
	void    Update ()
	{
        // Pushes the body forward along its facing every frame, so the push depends on frame rate.
        rigidbody.AddForce(transform.forward * 5.0f);
	}
}
