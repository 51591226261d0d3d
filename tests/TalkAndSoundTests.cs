/*
 * Covers the NPCs, the typed speech bubbles of Script_BulleText with the dialogue table behind
 * them, the pooled sound effects and the music tracks of Script_MusicManager. Most checks move a
 * player with Put and advance frames with Game.Run, then read text, alpha, camera or volume. Visit
 * and Play are small helpers: one places player 1 relative to a bubble's NPC, the other starts an
 * effect and returns the AudioSource it used.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The NPCs and their speech bubbles, the sound effects and the music layers.
public class TalkAndSoundTests
{
	/// <summary>
	/// This takes the first bubble found, so a test may work with any of them.
	/// </summary>
	static Script_BulleText Bubble { get { return Object.FindObjectsOfType<Script_BulleText> ()[0]; } }

	// Puts the player on the ground, this far from the NPC on x.
	static void Visit (Script_BulleText b, float away)
	{
		// The y offset of -1 puts the player one unit below the NPC, so distances include that
		// unit.
		Put (P (1), b.myNPC.transform.position + new Vector3 (away, -1, 0));
		Game.Run ("1");
	}

	[Fact]
	public void EachAngelIdles ()
	{
		Start ();
		Assert.All (Object.FindObjectsOfType<Script_NPC> (), npc => Assert.True (npc.anim.IsPlaying ("Anim_Idle")));
	}

	[Fact]
	public void EachBubbleTellsOneOfTheFiftyDialogues ()
	{
		Start ();
		var manager = Script_DialoguesManager.instance;
		Assert.Equal (50, manager.lesTexts.Count);
		Assert.All (Enumerable.Range (0, 50), i => Assert.Equal (manager.lesTexts[i].Length, manager.lesSauts[i].Length));
		// Each bubble's text is mapped to its index in lesTexts. An index of -1 would mean a text
		// missing from the table.
		var told = Object.FindObjectsOfType<Script_BulleText> ().Select (b => manager.lesTexts.FindIndex (t => t.SequenceEqual (b.wholeText))).ToList ();
		Assert.DoesNotContain (-1, told);
		Assert.True (told.Distinct ().Count () > 10);
	}

	[Fact]
	public void ABubbleTypesLineByLineWhileAPlayerIsNear ()
	{
		Start ();
		Script_BulleText b = Bubble;
		// The flags go with the lines. Here "Cd" carries true and gets a pause after it, while
		// "Ab" carries false and gets none.
		b.InitDialogue (new[] { "Ab", "Cd", "E" }, new[] { false, true, true });
		Assert.False (b.planBulle.renderer.enabled);
		Visit (b, 3);
		Assert.True (b.planBulle.renderer.enabled);
		var shown = new List<string> ();
		var at = new List<int> ();
		for (int frame = 0; frame < 90; frame++)
		{
			Game.Run ("1");
			if (shown.LastOrDefault () != b.textMesh.text)
			{
				shown.Add (b.textMesh.text);
				at.Add (frame);
			}
		}
		// One character appears every 2 frames, and a line's last character brings its newline
		// with it. The one exception is the pause after "Cd", roughly 30 frames, before its
		// newline.
		Assert.Equal (new[] { "A", "Ab\n", "Ab\nC", "Ab\nCd", "Ab\nCd\n", "Ab\nCd\nE" }, shown);
		Assert.Equal (new[] { 2, 2, 2, 2 }, new[] { at[1] - at[0], at[2] - at[1], at[3] - at[2], at[5] - at[4] });
		Assert.InRange (at[4] - at[3], 29, 31);
		Assert.Equal (b.textMesh.text, b.textMesh2.text);
		Assert.InRange (b.textMesh.transform.localPosition.y, 45, 52.7f);
		Assert.Equal (-22, b.textMesh.transform.localPosition.x, 0);

		// It fades with distance, and clears when both players are away, to play again.
		Visit (b, 3.6f);
		// Alpha falls linearly from 1 at distance 2.5 to 0 at distance 5. Here the distance is
		// sqrt(3.6² + 1²), about 3.74, so the alpha is about 0.50.
		float alpha = (Vector3.Distance (P (1).transform.position, b.myNPC.transform.position) - 5) / -2.5f;
		Assert.Equal (alpha, b.textMesh.color.a, 3);
		Assert.Equal (alpha, b.textMesh2.color.a, 3);
		Assert.Equal (alpha, b.planBulle.renderer.material.GetColor ("_TintColor").a, 3);
		Visit (b, 20);
		Assert.Equal ("", b.textMesh.text);
		Assert.False (b.planBulle.renderer.enabled);
		Assert.False (b.activated);
		Visit (b, 3);
		// After being cleared, the bubble needs one more frame to start again from the first
		// character.
		Game.Run ("1");
		Assert.True (b.planBulle.renderer.enabled);
		Assert.Equal ("A", b.textMesh.text);
	}

	[Fact]
	public void ATalkingPlayersCameraLooksAtTheBubble ()
	{
		Start ();
		Script_Perso p = P (1);
		Visit (Bubble, 3);
		Game.Run ("40");
		Assert.True (p.Talking);
		Assert.Equal (1f, p.LookAtTalk);
		// While talking, the camera sits exactly at TalkLookFrom and aims at TalkLookAt.
		Assert.Equal (p.TalkLookFrom, p.Camera.position);
		Assert.True (Vector3.Angle (p.Camera.forward, p.TalkLookAt - p.TalkLookFrom) < 0.1f);
		Visit (Bubble, 20);
		Game.Run ("40");
		Assert.False (p.Talking);
		Assert.Equal (0f, p.LookAtTalk);
		// Forty frames after leaving, the camera is back within 6 of the player.
		Assert.True (Vector3.Distance (p.Camera.position, p.transform.position) < 6);
	}

	static AudioSource Play (SoundEffect effect)
	{
		effect.Play (new Vector3 (3, 4, 5));
		// The newly started source is the only one with time 0. Single throws if there are none or
		// several.
		AudioSource played = Object.FindObjectsOfType<Script_SoundEffect> ().Select (s => s.audio).Single (a => a.time == 0);
		Game.Run ("1");
		return played;
	}

	[Fact]
	public void SoundEffectsPlayTheirClipsAndPitchesFromAPool ()
	{
		Start ();
		AudioClip[] clips = { AudioClip.Create ("a", 4410, 1, 44100, false, false), AudioClip.Create ("b", 4410, 1, 44100, false, false), AudioClip.Create ("c", 4410, 1, 44100, false, false) };
		var effect = new SoundEffect { mysound = clips, soundorder = new[] { 2, 0 }, pitchorder = new[] { 1.5f, 0.5f }, TypeOfSound = SoundType.Melody, TypeOfPitch = PitchType.MelodicPitch, volumm = 0.7f };
		AudioSource first = Play (effect);
		// The effect drops the z of the position: (3,4,5) plays at (3,4,0).
		Assert.Equal (new Vector3 (3, 4, 0), first.transform.position);
		Assert.Equal (0.7f, first.volume);
		// Melody cycles soundorder 2, 0, giving clips c, a, c.
		Assert.Equal ("c a c", string.Join (" ", new[] { first, Play (effect), Play (effect) }.Select (a => a.clip.name)));
		// MelodicPitch cycles pitchorder in the same way. The fourth and fifth plays continue the
		// cycle at 0.5 and 1.5.
		Assert.Equal ("1.5 0.5 1.5", string.Join (" ", new[] { first.pitch, Play (effect).pitch, Play (effect).pitch }.Select (p => p.ToString (System.Globalization.CultureInfo.InvariantCulture))));

		effect.TypeOfSound = SoundType.Normal;
		effect.TypeOfPitch = PitchType.RandomPitch;
		effect.MinPitch = 0.8f;
		effect.MaxPitch = 1.2f;
		AudioSource normal = Play (effect);
		// Normal always plays the first clip.
		Assert.Equal ("a", normal.clip.name);
		Assert.InRange (normal.pitch, 0.8f, 1.2f);
		effect.TypeOfSound = SoundType.Random;
		// Thirty random plays reach all three clips.
		Assert.Equal (3, Enumerable.Range (0, 30).Select (i => Play (effect).clip).Distinct ().Count ());

		// A source goes back to the pool once when it ends, and is used again before a new one.
		int sources = Object.FindObjectsOfType<Script_SoundEffect> ().Length;
		// The clips last 0.1 s (4410 samples at 44100 Hz), so 30 frames let every source finish.
		Game.Run ("30");
		Assert.Equal (sources, Sound.Manager.Soundprefabs.Count);
		Assert.Equal (sources, Sound.Manager.Soundprefabs.Distinct ().Count ());
		Transform next = Sound.Manager.Soundprefabs[0];
		// The next play reuses the head of the pool and creates no new source.
		Assert.Equal (next, Play (effect).transform);
		Assert.Equal (sources, Object.FindObjectsOfType<Script_SoundEffect> ().Length);
	}

	[Fact]
	public void MusicLayersFollowWalkingDrivingShelterStormAndDusk ()
	{
		Start (2);
		AudioSource[] tracks = C.GetComponent<Script_MusicManager> ().tracks;
		Game.Run ("30");
		// Track 0 rises by 0.2 per second of game time while the others stay silent.
		Assert.Equal (0.2f * Time.time, tracks[0].volume, 3);
		Assert.All (tracks.Skip (1), t => Assert.Equal (0f, t.volume));
		Game.Run ("30 W LeftShift");
		Assert.InRange (tracks[1].volume, 0.3f, 0.5f);

		// Player 2 is placed beside the refuge, Houses[1], while the storm runs at DayTime 0.62.
		Put (P (2), World.Houses[1].position + Vector3.up + World.Houses[1].right * 3);
		C.GetComponent<Script_EclairsManager> ().stormMode = true;
		C.DayTime = 0.62f;
		Game.Run ("30");
		// Tracks from index 3 reach 0.108 to 0.12.
		Assert.All (tracks.Skip (3), t => Assert.InRange (t.volume, 0.6f * 0.18f, 0.6f * 0.2f));

		C.GetComponent<Script_EclairsManager> ().stormMode = false;
		C.DayTime = 0.1f;
		Put (P (2), Open () + Vector3.right * 6);
		Game.Run ("35");
		// With the storm off, morning light and player 2 in the open, those tracks fade to
		// silence.
		Assert.All (tracks.Skip (3), t => Assert.Equal (0f, t.volume, 3));

		Board (P (1), Car (P (1).transform.position + Vector3.forward * 15));
		Game.Run ("30");
		float parked = tracks[2].volume;
		// In a parked car track 2 stays low, and it rises above 0.5 once driving.
		Assert.InRange (parked, 0.02f, 0.04f);
		Game.Run ("60 W");
		Assert.True (tracks[2].volume > 0.5f);
	}
}
