/*
 * Holds a fixed bank of short dialogues as two parallel lists: lesTexts stores each dialogue's
 * lines and lesSauts stores one flag per line at the same index. Start publishes the component
 * through the static instance and then fills both lists in one fixed order, so a dialogue's number
 * is its position in that order, from 0 to 49. Nothing here reads the lists. Readers must wait
 * until Start has run, since before that instance is null and both lists are empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class Script_DialoguesManager : MonoBehaviour {

	/// <summary>
	/// Assigned only in Start, so it stays null until this component has started; a second manager
	/// in the scene would overwrite it.
	/// </summary>
	public static Script_DialoguesManager instance;

	/// <summary>
	/// One entry per dialogue; entry n holds its lines in display order and pairs with lesSauts[n].
	/// </summary>
	public List<string[]> lesTexts = new List<string[]>();
	/// <summary>
	/// Parallel to lesTexts: lesSauts[n][k] is the flag for line k of dialogue n, and every pair
	/// added in Start has arrays of equal length.
	/// </summary>
	public List<bool[]> lesSauts = new List<bool[]>();

	// Use this for initialization
	void Start () {

		instance = this;

		// The flags below share one pattern: the last line of every entry is flagged true, and a
		// false flag mostly marks a line that stops mid-sentence and carries on in the next
		// string.
		AddDialogue(new string[]{"I used to drive a super car, in the past.",
								 "Quite a fireball!"},new bool[]{true,true});

		// Example: 'What time is it ' (false) then 'on the other side of the desert?' (true); the
		// trailing space on the first piece lets the two strings join into one sentence.
		AddDialogue(new string[]{
			"What time is it ",
			"on the other side of the desert?"},new bool[]{false,true});
		
		AddDialogue(new string[]{
			"Is there life on Mars?"},new bool[]{true});

		AddDialogue(new string[]{
			"I rode the snake ",
			"to the ancient lake.",
			"I met Jim."},new bool[]{false,true,true});

		AddDialogue(new string[]{
			"Leave me alone..."},new bool[]{true});

		AddDialogue(new string[]{
			"You believe in ghosts, you?"},new bool[]{true});
		
		AddDialogue(new string[]{
			"If you come across my grandpa, ",
			"tell him that I miss him, ok?"},new bool[]{false,true});

		AddDialogue(new string[]{
			"Believe me or not, ",
			"but I too was an astronaut ",
			"when I was young"},new bool[]{false,false,true});

		AddDialogue(new string[]{
			"Who would have thought that such beautiful plants ",
			"could grow here?"},new bool[]{false,true});

		AddDialogue(new string[]{
			"Hey, don't believe everything ",
			"that people say around here."},new bool[]{false,true});

		AddDialogue(new string[]{
			"I like when the sun ",
			"shines in pink!"},new bool[]{false,true});

		AddDialogue(new string[]{
			"The other day, I've found ",
			"an old watch in the sand."},new bool[]{false,true});

		AddDialogue(new string[]{
			"I knew that I shouldn't have signed this contract!",
			"I'm stuck here now...",
			"Raaah!"},new bool[]{true,true,true});
		
		AddDialogue(new string[]{
			"The dust is hurting my eyes.",
			"And burning my throat."},new bool[]{true,true});
		

		AddDialogue(new string[]{
			"No, I'm not crying.",
			"No, no."},new bool[]{true,true});
		
		AddDialogue(new string[]{
			"Maybe the owls ",
			"were right, finaly..."},new bool[]{false,true});
		
		// Seven lines with mixed flags, so the flag cannot be read off punctuation alone:
		// 'Fishbones.' is true while 'FISHBONES' and the line after it are false.
		AddDialogue(new string[]{
			"I hurt my foot.",
			"I think I've stepped on",
			"some fishbones.",
			"Fishbones.",
			"FISHBONES",
			"FHSBONES",
			"FIHBOSNS"},new bool[]{true,false,true,true,false,false,true});

		AddDialogue(new string[]{
			"I've seen some weird scenes ",
			"insinde the gold mine."},new bool[]{false,true});

		AddDialogue(new string[]{
			"I'm lost.",
			"I'm waiting for my mother here."},new bool[]{true,true});

		AddDialogue(new string[]{
			"You should cut your hair."},new bool[]{true});

		AddDialogue(new string[]{
			"You think it's funny?"},new bool[]{true});

		AddDialogue(new string[]{
			"It's been a while since the last time ",
			"since a last time I saw a nomad."},new bool[]{false,true});

		AddDialogue(new string[]{
			"I've lost everything  ",
			"in the last sandstorm."},new bool[]{false,true});

		AddDialogue(new string[]{
			"Next time you see him, ",
			"say 'hello' for me."},new bool[]{false,true});

		AddDialogue(new string[]{
			"Have you already heard the legend ",
			"of the sand fox?"},new bool[]{false,true});

		AddDialogue(new string[]{
			"How are you?",
			"Your eyes look empty."},new bool[]{true,true});

		AddDialogue(new string[]{
			"I've written a poem for you.",
			"But I've lost it."},new bool[]{true,true});

		AddDialogue(new string[]{
			"I've got everything I need here.",
			"Except a friend, maybe."},new bool[]{true,true});

		AddDialogue(new string[]{
			"They will build a space station ",
			"at the top of the hill.",
			"I can't wait to see that!"},new bool[]{false,true,true});
		
		AddDialogue(new string[]{
			"The postman will not come anymore."},new bool[]{true});

		AddDialogue(new string[]{
			"This place has become a mess.",
			"It's a shame!"},new bool[]{true,true});

		AddDialogue(new string[]{
			"I have insomnia these days."},new bool[]{true});

		AddDialogue(new string[]{
			"I collect potted cactus.",
			"I already own one hundred!"},new bool[]{true,true});

		AddDialogue(new string[]{
			"My father's name was Tom, ",
			"and he was a major."},new bool[]{false,true});

		AddDialogue(new string[]{
			"Do you remember this day ",
			"when I was struck by lighning?"},new bool[]{false,true});

		AddDialogue(new string[]{
			"I should use the broom in this place…",
			"Where is it already?"},new bool[]{true,true});

		AddDialogue(new string[]{
			"I've just drunk one little glass!",
			"Hips!",
			"Several little glasses!"},new bool[]{true,true,true});

		AddDialogue(new string[]{
			"Oh no!",
			"There is a hole in my trousers!"},new bool[]{true,true});

		AddDialogue(new string[]{
			"Is it true that ",
			"looking at the sun makes you blind?",
			"I've looked at the sun a bit…"},new bool[]{false,true,true});

		AddDialogue(new string[]{
			"Stop following me!"},new bool[]{true});

		AddDialogue(new string[]{
			"You know, you and I, ",
			"are not that different."},new bool[]{false,true});

		AddDialogue(new string[]{
			"Does it hurt?"},new bool[]{true});

		AddDialogue(new string[]{
			"My biscuit have fallen on the ground.",
			"It was my last biscuit."},new bool[]{true,true});

		AddDialogue(new string[]{
			"I would like to light a big fire, ",
			"and dance around it with my friends."},new bool[]{false,true});

		AddDialogue(new string[]{
			"The people I love the most in the world ",
			"have told me things ",
			"that hurt me."},new bool[]{false,false,true});

		AddDialogue(new string[]{
			"I had a friend who alway ",
			"told sad stories.",
			"What has he become?"},new bool[]{false,true,true});

		AddDialogue(new string[]{
			"I met a shaman one day.",
			"We spoke for a long time."},new bool[]{true,true});

		AddDialogue(new string[]{
			"I like to run all naked in the desert!"},new bool[]{true});

		AddDialogue(new string[]{
			"I'm not afraid now."},new bool[]{true});

		AddDialogue(new string[]{
			"I'm training to smile.",
			"What do you think?"},new bool[]{true,true});
	}

	/// <summary>
	/// Appends to both lists in the same call so one index always addresses matching text and
	/// flags; nothing compares the two arrays' lengths, so a caller must pass them line for line.
	/// </summary>
	private void AddDialogue(string[] texts, bool[] sauts)
	{
		lesTexts.Add(texts);
		lesSauts.Add(sauts);
	}

	void Update () {
	}
}
