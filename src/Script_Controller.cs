/*
 * Drives the shared world state from a single component: a solo/duo title menu, the split-screen
 * camera change, day-cycle colors on shared materials and fog, random storm flashes, and a pool of
 * 40 plants. The plants spawn around the players, grow, wither once nobody is near, and respawn.
 * Start fills the plant pool and records the arrow positions. Update then runs every subsystem
 * each frame, and LateUpdate copies field of view to the background cameras. It needs a
 * Script_EclairsManager on the same object, at least one car in Script_Ground.instance.Cars, and
 * Sound.Manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class Script_Controller : MonoBehaviour
{
    public Transform                    Grass;
    public Transform                    Perso1;
    public Transform                    Perso2;

    /// <summary>
    /// Parallel lists sharing index i. Life is -1 while waiting to spawn, from 0 to 1 while
    /// growing, exactly 1 when grown, above 1 while dying, and reaches 2 just before the plant
    /// resets.
    /// </summary>
    public List<Transform>              PopGrass = new List<Transform>();
    public List<float>                  Life = new List<float>();
    /// <summary>
    /// Per-plant value from 1 to 3. It sets the grow and die speed per second and scales both the
    /// spawn radius and the death distance.
    /// </summary>
    public List<float>                  MaxLife = new List<float>();

    public AnimationCurve               PlantePopCurve;
    public AnimationCurve               PlanteDieCurve;
    /// <summary>
    /// Multiplied by MaxLife to give the distance at which a grown plant starts dying.
    /// </summary>
    public float                        PlantDeath = 4.0f;
    public Mesh[]                       meshes;
    public Material[]                   mats;
    [Range(0.0f, 1.0f)]
    public float                        DayTime;
    /// <summary>
    /// Seconds per full DayTime cycle.
    /// </summary>
    public float                        DayLength = 10.0f;
    public float                        NightLength = 10.0f;

    public Material                     Cliff;
    public Gradient                     DayAmbient;
    public Gradient                     SkyCurve;
    public Gradient                     Fog;
    public Gradient                     SkyColor;

    public Material                     GlitchMat;
    public AnimationCurve               GlitchCurve;

    public Camera                       cam1, cam2;
    public Camera                       camback1, camback2;

    /// <summary>
    /// Split-screen blend, with 0 for one view and 1 for two; it moves by 1 per second.
    /// </summary>
    public float                        CamDisplay;

    public Transform                    Splice;

    public static Script_Controller     Instance;


    /// <summary>
    /// Set to 1 (solo) or 2 (duo) by the menu; 2 adds Perso2 to plant spawning and the death
    /// checks.
    /// </summary>
    public int                          PlayerNumber = 1;
    /// <summary>
    /// The menu input runs only while this is false.
    /// </summary>
    public bool                         GameStarted = true;
    /// <summary>
    /// Menu fade, from 1 to 0 over one second after the game starts.
    /// </summary>
    private float                       Alpha = 1.0f;

    public  Transform                   Title;
    public  Transform                   LeftArrow;
    public  Transform                   RightArrow;
    public  Transform                   Duo;
    public  Transform                   Solo;
    public  Transform                   PressStart;



    public Vector3                      startleftarrow;
    public Vector3                      startrightarrow;
    /// <summary>
    /// Seconds since start, capped at 3; "Press Start" fades in only after that.
    /// </summary>
    private float                       ShowStart;
    /// <summary>
    /// Sine phase in radians, wrapped at 2π.
    /// </summary>
    private float                       arrowbounce;


    public Material                     skydome;
    public Material                     environment;
    public Material[]                   props;

    // Eclairs
    private float OrageBlink;
    /// <summary>
    /// Countdown to the next storm on/off switch; Start replaces this initial value.
    /// </summary>
    float   timeBeforeStorm = 120.0f;


    
    void Start()
    {
        Instance = this;
        // The first storm comes after 120 to 180 seconds.
        timeBeforeStorm = Random.Range(120.0f, 180.0f);

        startleftarrow = LeftArrow.position;
        startrightarrow = RightArrow.position;

        PressStart.renderer.material.SetFloat("_Alpha", 0.0f);

        // Every plant starts with Life -1, so each one tries to spawn on the first Update.
        for (int i = 0 ; i < 40 ; ++i)
        {
            PopGrass.Add(Instantiate(Grass) as Transform);
            Life.Add(-1.0f);
            MaxLife.Add(Random.Range(1.0f, 3.0f));
            PopGrass[i].parent = transform;
            // The same index picks the mesh and its material, so mats needs at least as many
            // entries as meshes.
            int n = Random.Range(0, meshes.Length);
            PopGrass[i].GetChild(0).GetComponent<MeshFilter>().mesh = meshes[n];
            PopGrass[i].GetChild(0).renderer.material = mats[n];

            // The convex collider is added disabled and is only turned on for some plants when
            // they spawn.
            PopGrass[i].gameObject.AddComponent<MeshCollider>();
            PopGrass[i].GetComponent<MeshCollider>().sharedMesh = PopGrass[i].GetChild(0).GetComponent<MeshFilter>().mesh;
            PopGrass[i].GetComponent<MeshCollider>().convex = true;
            PopGrass[i].GetComponent<MeshCollider>().enabled = false;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        
        ShowStart = Mathf.Min(3.0f, ShowStart + Time.deltaTime);

        arrowbounce = (arrowbounce + Time.deltaTime * 1.5f) % (Mathf.PI * 2);

        if (!GameStarted)
        {
            if (PlayerNumber == 1)
            {
                // The selected option eases to scale 1 and the other to 1/1.3 ≈ 0.77. Because
                // alpha is scale.x squared, the other option ends near 0.59.
                Duo.localScale += ( Vector3.one / 1.3f - Duo.localScale) / 10.0f;
                Solo.localScale += (Vector3.one - Solo.localScale) / 10.0f;
            }
            else
            {
                Duo.localScale += (Vector3.one - Duo.localScale) / 10.0f;
                Solo.localScale += (Vector3.one / 1.3f - Solo.localScale) / 10.0f;
            }            

            if (ShowStart >= 3.0f)
            {
                PressStart.renderer.material.SetFloat("_Alpha", Mathf.Min(1.0f, PressStart.renderer.material.GetFloat("_Alpha") + Time.deltaTime));
            }

            // If both directions are held, the solo check runs second and wins.
            if ( Input.GetAxis("L_XAxis_1") > 0.2f || Input.GetAxis("L_XAxis_2") > 0.2f || Input.GetKey(KeyCode.D) )
            {
                PlayerNumber = 2;
            }

            if ( Input.GetAxis("L_XAxis_1") < -0.2f || Input.GetAxis("L_XAxis_2") < -0.2f || Input.GetKey(KeyCode.Q) || Input.GetKey(KeyCode.A) )
            {
                PlayerNumber = 1;
            }

            if (Input.GetButtonDown("Start_2") || Input.GetButtonDown("Start_1") || Input.GetKeyDown(KeyCode.Return))
            {
                GameStarted = true;
            }

            // The arrows swing ±0.01 in opposite directions.
            LeftArrow.position = startleftarrow + Vector3.right * Mathf.Sin(arrowbounce) * 0.01f;
            RightArrow.position = startrightarrow - Vector3.right * Mathf.Sin(arrowbounce) * 0.01f;

            Duo.renderer.material.SetFloat("_Alpha", Duo.localScale.x * Duo.localScale.x);
            Solo.renderer.material.SetFloat("_Alpha", Solo.localScale.x * Solo.localScale.x);
        }
        else
        {
            // Once started, the menu fades over one second while the title drifts up and the rest
            // drifts down; all of this stops when Alpha reaches 0.
            if (Alpha > 0.0f)
            {
                Alpha = Mathf.Max(0.0f, Alpha - Time.deltaTime);
                PressStart.renderer.material.SetFloat("_Alpha", Alpha);
                Duo.renderer.material.SetFloat("_Alpha", Alpha);
                Solo.renderer.material.SetFloat("_Alpha", Alpha);

                RightArrow.renderer.material.SetFloat("_Alpha", Alpha);
                LeftArrow.renderer.material.SetFloat("_Alpha", Alpha);
                Title.renderer.material.SetFloat("_Alpha", Alpha);

                // The drift speeds up as Alpha falls. At Alpha 0.5 and 60 fps, each step is
                // 1/60/20 × 0.5 ≈ 0.00042.
                Vector3     nextmove = (Vector3.up * Time.deltaTime / 20.0f) * (1.0f - Alpha);
                Title.position += nextmove;
                PressStart.position -= nextmove;
                Duo.position -= nextmove;
                Solo.position -= nextmove;
                LeftArrow.position -= nextmove;
                RightArrow.position -= nextmove;
            }            
        }

        // CamDisplay moves toward 1 in duo and toward 0 in solo.
        if (PlayerNumber == 2)
        {
            CamDisplay = Mathf.Min(1.0f, CamDisplay + Time.deltaTime);
        }
        else
        {
            CamDisplay = Mathf.Max(0.0f, CamDisplay - Time.deltaTime);
        }

        // Each view is half the screen tall. With g = GlitchCurve(CamDisplay), cam1 sits at y
        // 0.25+0.25g and cam2 at 0.25-0.25g. So g = 1 gives the top and bottom halves, and g = 0
        // puts both on the middle band.
        cam1.rect = new Rect(0.0f, 0.25f + GlitchCurve.Evaluate(CamDisplay) * 0.25f, 1.0f, 0.5f);
        camback1.rect = cam1.rect;
        cam2.rect = new Rect(0.0f, 0.25f - GlitchCurve.Evaluate(CamDisplay) * 0.25f, 1.0f, 0.5f);
        camback2.rect = cam2.rect;

        // The splice drops by up to 0.2, driven by the curve at 1 - CamDisplay.
        Splice.localPosition = new Vector3(Splice.localPosition.x, 0.0f, Splice.localPosition.z) + Vector3.up * -0.2f * GlitchCurve.Evaluate(1.0f - CamDisplay);

        // Distance from Perso1 to the nearest of the lines x = ±5000 and z = ±5000, scaled over
        // 300 units and inverted. For example, x = 4850 gives 150, then 0.5, then 0.5, so the
        // glitch grows near those lines.
        float   dist = Mathf.Min(new float[]{ Mathf.Abs(Perso1.position.x - 5000.0f), Mathf.Abs(Perso1.position.x + 5000.0f), Mathf.Abs(Perso1.position.z - 5000.0f), Mathf.Abs(Perso1.position.z + 5000.0f) });
        dist /= 300;
        dist = Mathf.Clamp01(dist);
        dist = 1.0f - dist;
        GlitchMat.SetFloat("_Glitch", GlitchCurve.Evaluate(dist));
        GlitchMat.SetVector("_DistortPoint", Perso1.position);

        Cliff.SetColor("_DayLight", DayAmbient.Evaluate(DayTime));

        // The environment color is the ambient color halfway toward black.
        environment.SetColor("_Color", Color.Lerp(DayAmbient.Evaluate(DayTime), Color.black, 0.5f));

        camback1.backgroundColor = SkyColor.Evaluate(DayTime);
        camback2.backgroundColor = SkyColor.Evaluate(DayTime);

        skydome.SetColor("_TintColor", SkyCurve.Evaluate(DayTime));

        for (int i = 0; i < props.Length; ++i)
        {
            props[i].SetColor("_DayColor", DayAmbient.Evaluate(DayTime));
        }

        RenderSettings.fogColor = Fog.Evaluate(DayTime);

        // Eclair
        if (OrageBlink == 0)
        {
            // Only in storm mode, with a 1 in 40 chance per frame; this starts a flash countdown
            // of 4 and plays thunder.
            if ( GetComponent<Script_EclairsManager>().stormMode && Random.Range(0, 40) == 0)
            {
                OrageBlink = 4;
                Sound.Manager.Thunder.Play(Vector3.zero);
            }

            Cliff.SetFloat("_Orage", 0);
        }
        else
        {
            // OrageBlink falls by 13 per second, so a flash lasts about 0.31 s. The light
            // direction is re-randomized only while both this frame's and the next value's floors
            // are odd.
            if (Mathf.Floor(OrageBlink) % 2 != 0 && Mathf.Floor(Mathf.Max(0, OrageBlink - Time.deltaTime * 13)) % 2 != 0)
                Cliff.SetVector("_OrageNormal", new Vector3(Random.Range(-3.0f, 3.0f), 1, Random.Range(-3.0f, 3.0f)));
            OrageBlink = Mathf.Max(0, OrageBlink - Time.deltaTime * 13);

            // The floors 3 and 1 are odd, so each strike gives two white flashes.
            if (Mathf.Floor(OrageBlink) % 2 != 0)
            {
                camback1.backgroundColor = Color.white;
                camback2.backgroundColor = Color.white;

                // Inside this DayTime window the flash on Cliff is full strength; outside it the
                // flash is half strength.
                if (DayTime > 0.6f && DayTime < 0.82f)
                {
                    Cliff.SetFloat("_Orage", 1.0f);
                }
                else
                {
                    Cliff.SetFloat("_Orage", 0.5f);
                }
            }
            else
            {
                Cliff.SetFloat("_Orage", 0);
            }
        }

        //Next DayTime
        DayTime = (DayTime + Time.deltaTime / DayLength) % 1.0f;

        // A storm lasts 30 to 120 s and a calm lasts 60 to 180 s; each phase sets the next phase's
        // length when its timer expires.
        if (GetComponent<Script_EclairsManager>().stormMode)
        {
            timeBeforeStorm -= Time.deltaTime;

            if (timeBeforeStorm <= 0.0f)
            {
                timeBeforeStorm = Random.Range(60.0f, 180.0f);
                GetComponent<Script_EclairsManager>().stormMode = false;
            }
        }
        else
        {
            timeBeforeStorm -= Time.deltaTime;

            if (timeBeforeStorm <= 0.0f)
            {
                timeBeforeStorm = Random.Range(30.0f, 120.0f);
                GetComponent<Script_EclairsManager>().stormMode = true;
            }
        }

        for (int i = 0; i < PopGrass.Count; ++i )
        {
            if (Life[i] == -1.0f)
            {
                int         p = 1;

                // The spawn point uses the player's x and z, and the ray later starts at height
                // 2000.
                Vector3     chosenPlayer = new Vector3(Perso1.position.x, 0.0f, Perso1.position.z);
                // In duo, each spawn has a 50% chance to center on Perso2.
                if (Random.Range(0, 2) == 0 && PlayerNumber == 2)
                {
                    chosenPlayer = new Vector3(Perso2.position.x, 0.0f, Perso2.position.z);
                    p = 2;
                }

                chosenPlayer = new Vector3(chosenPlayer.x, 2000.0f, chosenPlayer.z);
                Vector3     pGround = chosenPlayer;

                // The normalized direction puts the plant on a ring of radius 10 × MaxLife, which
                // is 10 to 30 units.
                Vector2     rand = Random.insideUnitCircle;
                rand.Normalize();
                pGround += new Vector3(rand.x * 10.0f * MaxLife[i], 0.0f, rand.y * 10.0f * MaxLife[i]);

                Vector3     lerp = pGround;
                
                // If the chosen player is in a car, the point is pushed out to 60 units along the
                // same direction. For example, MaxLife 2 gives 20 units, which becomes 60.
                if (((p == 1 && Perso1.GetComponent<Script_Perso>().InCar) ||
                     (p == 2 && Perso2.GetComponent<Script_Perso>().InCar))
                    && Vector3.Distance(lerp, chosenPlayer) < 60.0f)
                {
                    lerp = chosenPlayer + Vector3.Normalize(lerp - chosenPlayer) * 60.0f;
                }

                // y is copied so the 8-unit gap from the first car is measured horizontally.
                Vector3 posWorldCar = Script_Ground.instance.Cars[0].transform.position;
                posWorldCar.y = lerp.y;
                if (Vector3.Distance(posWorldCar, lerp) < 8.0f)
                {
                    lerp = posWorldCar + Vector3.Normalize(lerp - posWorldCar) * 8.0f;
                }

                pGround = lerp;

                Ray ray = new Ray(pGround, Vector3.down);
                RaycastHit hit;
                // Only layer 8 is hit, with a ray cast 3000 units straight down from height 2000.
                int mask = 1 << 8;

                // On a miss, Life stays -1 and the next frame tries a new random point.
                if ( Physics.Raycast(ray, out hit, 3000.0f, mask ) )
                {
                    PopGrass[i].position = hit.point;
                    PopGrass[i].up = hit.normal;

                    // A 1.5 in 4 chance, so 37.5% of spawns get an enabled collider.
                    if (Random.Range(0.0f, 4.0f) > 2.5f)
                    {
                        PopGrass[i].GetComponent<MeshCollider>().enabled = true;
                    }

                    Life[i] = 0.0f;
                    // After the plant is aligned to the ground normal, it gets a random turn
                    // around world up.
                    PopGrass[i].RotateAround(PopGrass[i].position, Vector3.up, Random.RandomRange(0.0f, 360.0f));
                }
            }
            else if (Life[i] < 1.0f)
            {
                // Growth takes 1/MaxLife seconds, between 0.33 and 1 s, and the plant stretches up
                // while thinning.
                Life[i] = Mathf.Min(1.0f, Life[i] + Time.deltaTime * MaxLife[i]);
                float   fi = PlantePopCurve.Evaluate(Life[i]);
                PopGrass[i].GetChild(0).localScale = new Vector3(1 - fi, 1.0f + fi, 1 - fi);
            }
            else if (Life[i] == 1.0f)
            {
                // Each frame a grown plant has a 25% check. It starts dying only if every active
                // player is farther than PlantDeath × MaxLife, which is 4 to 12 with the default
                // value. In solo, both references are Perso1.
                if (Random.Range(0.0f, 4.0f) < 1.0f)
                {
                    Transform   curr = Perso1;
                    Transform   curr2 = Perso1;
                    if (PlayerNumber == 2)
                    {
                        curr2 = Perso2;
                    }

                    if ( Mathf.Min((PopGrass[i].position - curr.position).magnitude, (PopGrass[i].position - curr2.position).magnitude) > PlantDeath * MaxLife[i] )
                    {
                        // Pushing Life just above 1 sends the plant into the dying branch on the
                        // next frame.
                        Life[i] = Mathf.Min(2.0f, Life[i] + Time.deltaTime * MaxLife[i]);
                    }
                }
            }
            else if (Life[i] > 1.0f)
            {
                if (Life[i] < 2.0f)
                {
                    Life[i] = Mathf.Min(2.0f, Life[i] + Time.deltaTime * MaxLife[i]);
                    float   fi = PlanteDieCurve.Evaluate(Life[i] - 1.0f);
                    // While dying, the plant flattens and widens according to PlanteDieCurve.
                    PopGrass[i].GetChild(0).localScale = new Vector3(1 + fi, 1.0f - fi, 1 + fi);
                }
                else
                {
                    // Once Life reaches 2, the plant is hidden and re-rolled with a new speed,
                    // mesh, material and disabled collider, and it respawns on the next frame.
                    Life[i] = -1.0f;
                    PopGrass[i].GetChild(0).localScale = Vector3.zero;

                    MaxLife[i] = Random.Range(1.0f, 3.0f);

                    int n = Random.Range(0, meshes.Length);
                    PopGrass[i].GetChild(0).GetComponent<MeshFilter>().mesh = meshes[n];
                    PopGrass[i].GetChild(0).renderer.material = mats[n];

                    PopGrass[i].gameObject.GetComponent<MeshCollider>().sharedMesh = meshes[n];
                    PopGrass[i].gameObject.GetComponent<MeshCollider>().convex = true;
                    PopGrass[i].gameObject.GetComponent<MeshCollider>().enabled = false;
                }
            }
        }
    }

    public void     LateUpdate()
    {
        // Running after every Update, this makes each background camera match its foreground
        // camera's field of view for this frame.
        camback1.fieldOfView = cam1.fieldOfView;
        camback2.fieldOfView = cam2.fieldOfView;
    }
}
