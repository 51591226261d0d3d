/*
 * A lightning bolt moves its object along the points given to InitPath, spending 0.05 s on each
 * segment and shaking its position each frame by up to 1 unit in a random direction. A raycast
 * with mask 256 toward the next frame's position snaps the bolt to any hit and spawns particles
 * there. Each time a segment ends, the bolt may clone itself as a thinner branch with a short
 * random path. At the last point, EndEclair may teleport a nearby character. Update does nothing
 * until InitPath has filled the points and set launched.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Script_TraceEclair : MonoBehaviour
{
    List<Vector3> listPoints = new List<Vector3>();
    bool launched;

    int currentIndexPoint;
    int nextIndexPoint = 1;

    float progress;
    float rayonVibre = 1f;

    float timeBetweenPoints = .05f;

    bool eclairFini;

    public bool isPrincipal;
    /// <summary>
    /// Chance out of 10 that a finished segment spawns a branch; InitPath sets it to 8 or 2.
    /// </summary>
    float chanceBranche = 8f;

    TrailRenderer trail;

    public bool isExplose;

    public GameObject prefabeParticulesFoudre;

    public bool toucheSol;

	// Use this for initialization

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (launched && !eclairFini)
            Move();

    }

    void Move()
    {
        // At 60 fps (deltaTime about 0.0167), progress goes 0.33, 0.67, 1.0, so a segment takes
        // about three frames.
        progress += Time.deltaTime / timeBetweenPoints;

        // Progress can pass 1 on the frame a segment ends, so the point can overshoot the next
        // point slightly before the index advances.
        Vector3 newPos = listPoints[currentIndexPoint] + (listPoints[nextIndexPoint] - listPoints[currentIndexPoint]) * progress;
        newPos += UnityEngine.Random.onUnitSphere * rayonVibre;
        transform.position = newPos;

        // The point expected on the next frame, without jitter; it sets how far the raycast looks
        // ahead.
        Vector3 nextPos = listPoints[currentIndexPoint] + (listPoints[nextIndexPoint] - listPoints[currentIndexPoint]) * (progress + Time.deltaTime / timeBetweenPoints);

        Ray ray = new Ray(newPos, Vector3.Normalize(nextPos - newPos));

        RaycastHit hit;
        int mask = 256;

        // The ray is only as long as the gap from the jittered point to the next expected point,
        // so it only catches colliders along this frame's step.
        if (Physics.Raycast(ray.origin, ray.direction, out hit, Vector3.Distance(newPos, nextPos), mask))
        {
            newPos = hit.point;
            transform.position = newPos;
            Instantiate(prefabeParticulesFoudre, newPos, Quaternion.identity);
        }

        
        if (progress >= 1)
        {
            progress = 0;

            currentIndexPoint++;
            nextIndexPoint++;
            // After the increment, reaching the last index ends the path; with 3 points this
            // happens after two segments, and no branch is tried on the final one.
            if (currentIndexPoint == listPoints.Count - 1)
            {
                EndEclair();
            }
            else
            {
                // Range(0, 10) below 8 gives about 80% for the main bolt; below 2 gives about 20%
                // for branches.
                if (UnityEngine.Random.Range(0f, 10f) < chanceBranche)
                {
                    // Branche foudre
                    InitBranche();
                }
            }
            
        }

    }

    void InitBranche()
    {
        // The integer overload of Random.Range excludes its maximum, so Range(1, 2) is always 1
        // and exactly one branch is made.
        for (int i = 0; i < UnityEngine.Random.Range(1, 2); i++)
        {
            GameObject branche = Instantiate(gameObject, transform.position, Quaternion.identity) as GameObject;
            Script_TraceEclair scriptEclairBranche = branche.GetComponent<Script_TraceEclair>();

            TrailRenderer trailVar = branche.GetComponent<TrailRenderer>();
            // A branch trail starts at 0.05 and ends at 0.6 wide.
            trailVar.startWidth = .05f;
            trailVar.endWidth = .6f;

            List<Vector3> lesPointsBranche = new List<Vector3>();

            lesPointsBranche.Add(transform.position);
            Vector3 pointStart = branche.transform.position;
            // The bound is drawn again on every pass, from 1 to 4.
            for (int k = 0; k < UnityEngine.Random.Range(1, 5); k++)
            {
                // Each branch point lies 8 to 15 units in a random direction from the previous
                // one.
                Vector3 newPointBranche = pointStart + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(8f, 15f);

                Ray ray = new Ray(pointStart, Vector3.Normalize(newPointBranche - pointStart) * 100f);
                RaycastHit hit;
                int mask = 256;
                // A hit cuts the branch at the hit point and ends it there.
                if (Physics.Raycast(ray.origin, ray.direction, out hit, Vector3.Distance(newPointBranche, pointStart), mask))
                {
                    newPointBranche = hit.point;
                    lesPointsBranche.Add(newPointBranche);
                    break;
                }
                lesPointsBranche.Add(newPointBranche);
                pointStart = newPointBranche;

            }
            // Branches are not principal, so each has a 20% branch chance, and they run
            // EndEclair's teleport check.
            scriptEclairBranche.InitPath(false, lesPointsBranche,true);
        }
    }

    void EndEclair()
    {
        // Setting this stops Update from calling Move again.
        eclairFini = true;
        if(isExplose)
        {
            // Only with isExplose; teleports the one of Perso1 and Perso2 that lies within 25 units
            // of the end point, a random one when both do.
            if (Vector3.Distance(transform.position,GameObject.Find("Perso1").transform.position)<25f 
                && Vector3.Distance(transform.position,GameObject.Find("Perso2").transform.position) < 25f)
            {
                // Range(0, 2) above 1 picks Perso1 about half the time.
                if(UnityEngine.Random.Range(0f,2f)>1f)
                {
                    GameObject.Find("Perso1").GetComponent<Script_Perso>().Teleport();
                }
                else
                {
                    GameObject.Find("Perso2").GetComponent<Script_Perso>().Teleport();
                }
            }
            else
            {
                if(Vector3.Distance(transform.position,GameObject.Find("Perso1").transform.position)<25f)
                {
                    GameObject.Find("Perso1").GetComponent<Script_Perso>().Teleport();
                }
                else if (Vector3.Distance(transform.position, GameObject.Find("Perso2").transform.position) < 25f)
                {
                    GameObject.Find("Perso2").GetComponent<Script_Perso>().Teleport();
                }
            }
            
        }
    }

    /// <summary>
    /// Move reads indices 0 and 1 at once, so lesPoints needs at least two points; the points are
    /// added to the existing list.
    /// </summary>
    public void InitPath (bool principal, List<Vector3> lesPoints,bool explose)
    {
        isPrincipal = principal;
        if (isPrincipal)
            chanceBranche = 8f;
        else
            chanceBranche = 2f;

        isExplose = explose;

        foreach(Vector3 point in lesPoints)
        {
            listPoints.Add(point);
        }
        transform.position = listPoints[0];

        launched = true;

    }
}
