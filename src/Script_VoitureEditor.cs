/*
 * With ExecuteInEditMode this also runs in the editor, drawing a cross of debug lines at each seat
 * in SeatsPos of the sibling Script_Voiture, converted to world space.
 */
using UnityEngine;

[ExecuteInEditMode]

public class Script_VoitureEditor : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        if (GetComponent<Script_Voiture>())
        {
            for (int i = 0; i < GetComponent<Script_Voiture>().SeatsPos.Length; i++)
            {
                Vector3 seatPos = transform.TransformPoint(GetComponent<Script_Voiture>().SeatsPos[i]);

                Color crossColor = Color.yellow;
                // Seat 0 is drawn red and the rest yellow; each arm reaches one unit each way
                // along the car's axes.
                if (i == 0)
                    crossColor = Color.red;
                Debug.DrawLine(seatPos + transform.forward, seatPos - transform.forward, crossColor);
                Debug.DrawLine(seatPos + transform.up, seatPos - transform.up, crossColor);
                Debug.DrawLine(seatPos + transform.right, seatPos - transform.right, crossColor);
            }
        }
	}
}
