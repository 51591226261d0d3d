/*
 * A serializable sound picks a clip and pitch on each call and passes them to Sound.Manager.Play.
 */
using UnityEngine;

[System.Serializable]
public class SoundEffect
{
    public AudioClip[] mysound;
    public int[] soundorder;
    public float[] pitchorder;
    /// <summary>
    /// Step index into soundorder, shared by Melody clip choice and MelodicPitch.
    /// </summary>
    int soundplay;
    public float volumm = 1;

    public SoundType TypeOfSound;
    public PitchType TypeOfPitch;

    public float MinPitch;
    public float MaxPitch;



    public void Play(Vector3 pos)
    {
        float pit = 1;
        if (TypeOfPitch == PitchType.RandomPitch)
            pit = Random.Range(MinPitch, MaxPitch);

        if (TypeOfPitch == PitchType.MelodicPitch)
            pit = pitchorder[soundplay];

        if (TypeOfSound == SoundType.Normal)
            Sound.Manager.Play(pos, mysound[0], pit, volumm);

        if (TypeOfSound == SoundType.Melody)
            Sound.Manager.Play(pos, mysound[soundorder[soundplay]], pit, volumm);
        if (TypeOfSound == SoundType.Random)
            Sound.Manager.Play(pos, mysound[Random.Range(0, mysound.Length)], pit, volumm);

        // With 3 entries the step goes 0, 1, 2, 0; with an empty soundorder it stays 0.
        if (soundorder.Length > 0)
            soundplay = (soundplay + 1) % soundorder.Length;
    }
}
public enum SoundType
{
    Normal,
    Melody,
    Random
}

public enum PitchType
{
    RegularPitch,
    RandomPitch,
    MelodicPitch
}
