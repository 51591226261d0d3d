using UnityEngine;

/// <summary>
/// Carries no behaviour, so it can only serve to tag an object in the scene.
/// </summary>
public class Script_Objectif : MonoBehaviour
{

    // Use this for initialization
    void    Start ()
    {
	
    }
	
    // Update is called once per frame
    void    Update ()
    {
	
    }
}
