using UnityEngine;

[ExecuteInEditMode]

public class Script_VoitureEditor : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        // Draws a cross at each seat in edit mode; the red cross marks seat 0.
        if (GetComponent<Script_Voiture>())
        {
            for (int i = 0; i < GetComponent<Script_Voiture>().SeatsPos.Length; i++)
            {
                Vector3 temp4 = transform.TransformPoint(GetComponent<Script_Voiture>().SeatsPos[i]);

                Color temp5 = Color.yellow;
                if (i == 0)
                    temp5 = Color.red;
                Debug.DrawLine(temp4 + transform.forward, temp4 - transform.forward, temp5);
                Debug.DrawLine(temp4 + transform.up, temp4 - transform.up, temp5);
                Debug.DrawLine(temp4 + transform.right, temp4 - transform.right, temp5);
            }
        }
	}
}
