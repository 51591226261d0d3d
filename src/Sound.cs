/*
 * Sound keeps a static Manager that holds the named effects and plays clips through pooled copies
 * of SoundPrefab. Play reuses the first transform in Soundprefabs when there is one and otherwise
 * instantiates a new one under this object. It then places it, flags its Script_SoundEffect and
 * starts its AudioSource.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sound : MonoBehaviour
{
       
    public static Sound Manager;
    public SoundEffect DoorOpen;
    public SoundEffect DoorClose;
    public SoundEffect Demarrage;
    public SoundEffect Beltclick;
    public SoundEffect ImpactCar;
    public SoundEffect Klaxon;
    public SoundEffect Thunder;
    public Transform SoundPrefab;

    [HideInInspector]
    public List<Transform> Soundprefabs = new List<Transform>();

    // Use this for initialization
    void Start()
    {
        // Only the first instance to start becomes Manager; later ones leave it unchanged.
        if (Manager == null)
        {
            Manager = this;
        }
    }

    public void Play(Vector3 pos, AudioClip mysound, float pitchou, float volum)
    {
        Transform tempSoundPrefab;
        // The pool and prefab come from Manager, whichever instance Play is called on.
        if (Manager.Soundprefabs.Count > 0)
        {
            tempSoundPrefab = Manager.Soundprefabs[0];
            Manager.Soundprefabs.RemoveAt(0);
        }
        else
        {
            tempSoundPrefab = (Transform)Instantiate(Manager.SoundPrefab);
            tempSoundPrefab.parent = transform;
        }
        // The z coordinate is dropped to 0.
        tempSoundPrefab.position = new Vector3(pos.x, pos.y, 0);
            tempSoundPrefab.GetComponent<Script_SoundEffect>().soundplay = true;
            tempSoundPrefab.GetComponent<AudioSource>().clip = mysound;
            tempSoundPrefab.GetComponent<AudioSource>().volume = volum;
            tempSoundPrefab.GetComponent<AudioSource>().Play();
            // Pitch is set after Play has started the source.
            tempSoundPrefab.GetComponent<AudioSource>().pitch = pitchou;
    }
}
