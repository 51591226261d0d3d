using UnityEngine;

public class CarFouScript : MonoBehaviour
{

	// Use this for initialization
	void    Start ()
	{
	
	}
	
	// FixedUpdate is called once per physics step
	void    FixedUpdate ()
	{
        // Pushes the body forward along its facing every physics step.
        rigidbody.AddForce(transform.forward * 5.0f);
	}
}
