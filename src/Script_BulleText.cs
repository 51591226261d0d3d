/*
 * Types a dialogue into a speech bubble near an NPC, one character at a time, and fades it with
 * player distance. Start picks a random dialogue from Script_DialoguesManager.instance, and
 * InitDialogue copies it into wholeText and sautDeLigne. Each Update runs four steps in order.
 * CheckActivation starts the dialogue when either player comes near and resets it once both are
 * away. WriteText reveals characters and rebuilds the shown string, PositionTextMesh eases the
 * text upward as lines pile up, and UpdateRenderer sets the alpha. InitDialogue must run before
 * the first Update, because WriteText and PositionTextMesh index wholeText.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Script_BulleText : MonoBehaviour 
{
    /// <summary>
    /// Seconds between two revealed characters, and the value timerCharacter is reset to after each
    /// one.
    /// </summary>
    public float timePauseCharacter;
    /// <summary>
    /// Seconds a finished line stays on hold before the next line starts, but only for lines
    /// flagged in sautDeLigne.
    /// </summary>
    public float timePauseLine;

    private float valueLinePause;
    private float valueLetterPause;
    private float yieldIncrement;
    private bool spacePressed = false;

    /// <summary>
    /// True while a completed line waits on timerLine; set only for lines whose sautDeLigne entry
    /// is true.
    /// </summary>
    private bool isLineEnded;

    /// <summary>
    /// Lines of the current dialogue, replaced by InitDialogue and indexed by indexCurrentLine.
    /// </summary>
    public string[] wholeText;
    /// <summary>
    /// Characters of the current line revealed so far; emptied when the line is moved into
    /// previousTypedLines.
    /// </summary>
    private string currentlyTypedLine;

    /// <summary>
    /// Set by StartDialogue and cleared when both players are away; WriteText advances the text
    /// only while this is true.
    /// </summary>
    public bool activated = false;

    /// <summary>
    /// Fully revealed lines in order; their count sets the text height in PositionTextMesh.
    /// </summary>
    List<string> previousTypedLines = new List<string>();

    private bool isTextEnded;
    /// <summary>
    /// Both meshes get the same string and alpha each frame; textMesh2 is also given a small extra
    /// offset in PositionTextMesh.
    /// </summary>
    public TextMesh textMesh;
    public TextMesh textMesh2;
    public float maxWidthText = 10;

    private float timerCharacter;
    private float timerLine;
    private int indexCurrentLine;
    private int indexCharacterInLine;
    private string stuffToWrite;

    /// <summary>
    /// One flag per line: true holds the finished line for timePauseLine, false moves on at once.
    /// It must be at least as long as wholeText.
    /// </summary>
    public bool[] sautDeLigne;

    // VARIABLES
    private string toWrite;
    private float heightTextMesh;

    GameObject P1;
    GameObject P2;

    /// <summary>
    /// True from the start of the dialogue until both players are beyond distanceActivation, so the
    /// dialogue does not restart while anyone stays near.
    /// </summary>
    private bool waitForPlayerToLeave;

    /// <summary>
    /// Counts down once the text has ended; set back to 4 when the last held line finishes.
    /// </summary>
    float timerEnd = 4.0f;
    /// <summary>
    /// Radius around myNPC used both to trigger the dialogue and for the fade in UpdateRenderer.
    /// </summary>
    public float distanceActivation = 5;

    /// <summary>
    /// Bubble backdrop, hidden by ClearText and shown by StartDialogue; the alpha of its _TintColor
    /// follows the text fade.
    /// </summary>
    public  GameObject  planBulle;
    public  GameObject  myNPC;

    public  GameObject  pointFocus;

    //---------------------------------------------------------------------------------------------------------------------------------------------------

    // Use this for initialization
    void Start()
    {
        // Both players must exist under these names, since every Update reads their positions.
        P1 = GameObject.Find("Perso1");
        P2 = GameObject.Find("Perso2");

        timerCharacter = timePauseCharacter;
        timerLine = timePauseCharacter;

        InitRandomDialogue();

        // The bubble stays hidden until a player comes within range.
        planBulle.renderer.enabled = false;
    }

    void    InitRandomDialogue()
    {
        // The integer Random.Range excludes its maximum, so the index is valid for lesTexts;
        // lesSauts needs an entry at the same index. With an empty list the index is 0 and the
        // lookup throws.
        int index = UnityEngine.Random.Range(0, Script_DialoguesManager.instance.lesTexts.Count);

        InitDialogue(Script_DialoguesManager.instance.lesTexts[index], Script_DialoguesManager.instance.lesSauts[index]);
    }

    /// <summary>
    /// Fills new arrays so this bubble keeps its own line list, and resets typing to the first
    /// character. tabSaut must be at least as long as tabText or the loop throws.
    /// </summary>
    public void     InitDialogue(string[] tabText, bool[] tabSaut)
    {
        currentlyTypedLine = string.Empty;
        previousTypedLines.Clear();

        wholeText = new string[tabText.Length];
        sautDeLigne = new bool[tabText.Length];
        for (int i = 0;  i < tabText.Length;  ++i)
        {
            wholeText[i] = tabText[i];
            sautDeLigne[i] = tabSaut[i];    
        }

        isTextEnded = false;
        isLineEnded = false;
        timerCharacter = timePauseCharacter;
        timerLine = timePauseLine;
        indexCharacterInLine = 0;
        indexCurrentLine = 0;
    }

    /// <summary>
    /// ClearText hides the bubble, so the bubble has to be shown after it.
    /// </summary>
    public void StartDialogue()
    {
        ClearText();

        planBulle.renderer.enabled = true;

        activated = true;
    }

    void GetSizeTextMesh()
    {
    }

    /// <summary>
    /// A player only gets Talking set and the look points computed here on first arrival; nothing
    /// here sets the flag back to false.
    /// </summary>
    void CheckActivation()
    {
        if (Vector3.Distance(P1.transform.position, myNPC.transform.position) < distanceActivation &&
            !P1.GetComponent<Script_Perso>().Talking)
        {
            P1.GetComponent<Script_Perso>().Talking = true;
            // Camera target: 70% of the way toward the text's bounds center and 30% toward the
            // player.
            P1.GetComponent<Script_Perso>().TalkLookAt = transform.GetChild(0).GetComponent<TextMesh>().renderer.bounds.center * 0.7f + P1.transform.position * 0.3f;
            // Camera position: the midpoint between a point behind the bubble and a point one unit
            // above the player. For example, with the bubble at the origin facing +z, extents
            // magnitude 2 and the player at (4,0,0), this gives (0,0,-10) and (4,1,0), so the
            // result is (2,0.5,-5).
            P1.GetComponent<Script_Perso>().TalkLookFrom = (transform.position - transform.forward * (8.0f + transform.GetChild(0).GetComponent<TextMesh>().renderer.bounds.extents.magnitude)) * 0.5f + 
                                                           (P1.transform.position + Vector3.up) * 0.5f;
        }
        if (Vector3.Distance(P2.transform.position, myNPC.transform.position) < distanceActivation &&
            !P2.GetComponent<Script_Perso>().Talking)
        {
            P2.GetComponent<Script_Perso>().Talking = true;
            P2.GetComponent<Script_Perso>().TalkLookAt = transform.GetChild(0).GetComponent<TextMesh>().renderer.bounds.center * 0.7f + P2.transform.position * 0.3f;
            P2.GetComponent<Script_Perso>().TalkLookFrom = (transform.position - transform.forward * (8.0f + transform.GetChild(0).GetComponent<TextMesh>().renderer.bounds.extents.magnitude)) * 0.5f +
                                                           (P2.transform.position + Vector3.up) * 0.5f;
        }

        if (Vector3.Distance(P1.transform.position, myNPC.transform.position) > distanceActivation &&
            P1.GetComponent<Script_Perso>().Talking)
        {
            P1.GetComponent<Script_Perso>().Talking = true;
        }

        if (Vector3.Distance(P2.transform.position, myNPC.transform.position) > distanceActivation &&
            P2.GetComponent<Script_Perso>().Talking)
        {
            P2.GetComponent<Script_Perso>().Talking = true;
        }

        // Fires once per approach when either player is near; waitForPlayerToLeave then blocks any
        // repeat.
        if (!activated && !waitForPlayerToLeave)
        {
            if (Vector3.Distance(P1.transform.position, myNPC.transform.position) < distanceActivation ||
                Vector3.Distance(P2.transform.position, myNPC.transform.position) < distanceActivation)
            {
                waitForPlayerToLeave = true;
                StartDialogue();
            }
        }

        if (waitForPlayerToLeave)
        {
            // Both players must be out of range. The same wholeText then restarts from its first
            // line on the next approach, because ClearText does not pick a new dialogue.
            if (Vector3.Distance(P1.transform.position, myNPC.transform.position) > distanceActivation &&
                Vector3.Distance(P2.transform.position, myNPC.transform.position) > distanceActivation)
            {
                waitForPlayerToLeave = false;
                activated = false;

                ClearText();
            }
        }
    }

    /// <summary>
    /// The activation state is settled before writing, and the text is positioned after writing so
    /// the line count it uses is current.
    /// </summary>
    void Update()
    {
        CheckActivation();

        WriteText();

        PositionTextMesh();

        UpdateRenderer();
    }
    
    void    UpdateRenderer()
    {
        // The fade follows whichever player is nearer.
        float       minDist = Mathf.Min(Vector3.Distance(P1.transform.position, myNPC.transform.position), Vector3.Distance(P2.transform.position, myNPC.transform.position));
        // Ramp(d, d/2, dist) gives 0 at distanceActivation and 1 at half of it. With d = 10 and
        // dist = 7.5, the result is (7.5-10)/(5-10) = 0.5. Clamp01 keeps the alpha at 0 farther
        // out and at 1 closer in.
        float       alpha = Mathf.Clamp01(Ramp(distanceActivation, distanceActivation / 2, minDist));
        Color       col = textMesh.color;
        Color       col2 = textMesh2.color;

        col.a = alpha;
        col2.a = alpha;

        textMesh.color = col;
        textMesh2.color = col2;

        Color   colPlanBulle = planBulle.renderer.material.GetColor("_TintColor");
        colPlanBulle.a = alpha;
        planBulle.renderer.material.SetColor("_TintColor", colPlanBulle);
    }

    void WriteText()
    {
        if (activated == true)
        {
            if (isTextEnded == false)
            {
                // break le temps d'attendre pour sauter
                if (isLineEnded == false)
                {
                    // time du char
                    timerCharacter -= Time.deltaTime;
                    // The timer is reset instead of carrying the overshoot, so at most one
                    // character appears per frame. With a 0.05 s pause and 0.1 s frames, text
                    // still appears one character per frame.
                    if (timerCharacter <= 0.0f)
                    {
                        // Each line in wholeText must be non-empty, because index 0 of an empty
                        // string throws.
                        currentlyTypedLine += wholeText[indexCurrentLine][indexCharacterInLine];
                        ++indexCharacterInLine;

                        if (indexCharacterInLine >= wholeText[indexCurrentLine].Length)
                        {
                            // A line without a hold is committed at once and typing continues on
                            // the next line.
                            if (sautDeLigne[indexCurrentLine] == false)
                            {
                                previousTypedLines.Add(wholeText[indexCurrentLine]);
                                currentlyTypedLine = string.Empty;
                                ++indexCurrentLine;

                                // After the last line, isTextEnded stops any further typing.
                                if (indexCurrentLine >= wholeText.Length)
                                {
                                    isTextEnded = true;
                                }

                                isLineEnded = false;
                                timerCharacter = timePauseCharacter;
                            }
                            else
                            {
                                // The full line stays in currentlyTypedLine, and so stays on
                                // screen, until timerLine runs out in the branch below.
                                isLineEnded = true;
                            }
                            indexCharacterInLine = 0;
                        }

                        timerCharacter = timePauseCharacter;
                    }
                }
                else
                {
                    // The hold timer only counts down here and is refilled to timePauseLine once
                    // the line is committed.
                    timerLine -= Time.deltaTime;
                    if (timerLine <= 0.0f)
                    {
                        previousTypedLines.Add(wholeText[indexCurrentLine]);
                        currentlyTypedLine = string.Empty;
                        ++indexCurrentLine;

                        if (indexCurrentLine >= wholeText.Length)
                        {
                            timerEnd = 4.0f;
                            isTextEnded = true;
                        }

                        isLineEnded = false;
                        timerLine = timePauseLine;
                        timerCharacter = timePauseCharacter;
                    }
                }
            }
        }

        if (isTextEnded == true)
        {
            timerEnd -= Time.deltaTime;
            if (timerEnd <= 0.0f)
            {
            }
        }

        // The whole string is rebuilt every frame from the committed lines plus the partial
        // current line.
        string  toWrite = string.Empty;

        for (int i = 0; i < previousTypedLines.Count; ++i)
        {
            toWrite += previousTypedLines[i];

            // Every committed line except the dialogue's last index gets a newline, so the partial
            // line starts on its own row. For example, with 3 lines and two committed, the text is
            // "A\nB\n" followed by the partial line.
            if (i != wholeText.Length - 1)
                toWrite += '\n';
        }

        if (currentlyTypedLine != string.Empty)
        {
            toWrite += currentlyTypedLine;
        }

        textMesh.text = toWrite;
        textMesh2.text = toWrite;
    }

    /// <summary>
    /// Rewinds to the start of the same wholeText and hides the bubble; activated is left as it is.
    /// </summary>
    void    ClearText()
    {
        isTextEnded = false;
        isLineEnded = false;
        timerCharacter = timePauseCharacter;
        timerLine = timePauseLine;
        indexCharacterInLine = 0;
        indexCurrentLine = 0;
        currentlyTypedLine = string.Empty;
        previousTypedLines.Clear();

        planBulle.renderer.enabled = false;
    }

    void PositionTextMesh()
    {
        // Rows = committed lines + 1, kept between 1 and the number of lines, at 4.7 × 3.42 =
        // 16.074 units each plus 4.5. For example, 2 committed lines of 4 give 3 rows, so 3 ×
        // 16.074 + 4.5 = 52.722.
        float totalTextHeight = Mathf.Clamp(previousTypedLines.Count + 1, 1, wholeText.Length) * 4.7f * 3.42f + 4.5f;

        Vector3 threeDTextMeshPosition = Vector3.zero;
        threeDTextMeshPosition.x -= 22.0f;
        threeDTextMeshPosition.y += totalTextHeight;

        // Closes a tenth of the remaining gap per frame, so the easing speed depends on frame
        // rate; x stays at -22.
        textMesh.transform.localPosition += (threeDTextMeshPosition - textMesh.transform.localPosition) / 10.0f;
        // The fixed offset is added every frame, so the mesh settles where (target - p)/10 cancels
        // it: 0.5 forward and 1.0 right of the target.
        textMesh2.transform.localPosition += (threeDTextMeshPosition - textMesh2.transform.localPosition) / 10.0f 
                                             + Vector3.forward * 0.05f + Vector3.right * 0.1f;
    }

    /// <summary>
    /// Linear map with min → 0 and max → 1, without clamping; equal min and max divide by zero.
    /// </summary>
    private float   Ramp(float min, float max, float val)
    {
        return (val - min) / (max - min);
    }

    /// <summary>
    /// Inverse of Ramp: 0 → min and 1 → max.
    /// </summary>
    private float   InvertRamp(float min, float max, float val)
    {
        return val * (max - min) + min;
    }

    /// <summary>
    /// Remaps val from [min1,max1] to [min2,max2]; for example, (0,10,100,200,5) gives 150.
    /// </summary>
    private float   AutoRamp(float min1, float max1, float min2, float max2, float val)
    {
        return Ramp(min1, max1, val) * (max2 - min2) + min2;
    }
}
