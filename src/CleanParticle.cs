/*
 * Destroys its own game object once its particle system has stopped playing.
 */
using UnityEngine;

public class CleanParticle : MonoBehaviour 
{
    void    Update()
    {
        if (!GetComponent<ParticleSystem>().isPlaying)
            Destroy(gameObject);
    }
}
