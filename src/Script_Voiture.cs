/*
 * A car picks a random body mesh and sets up four shadows under Controller. Each frame it wraps
 * its position inside a 10000-unit square and sets wheel dust and Grounded from short downward
 * raycasts. It fades engine audio by whether Passengers[0] is set and places the shadows on the
 * ground under each wheel. Drive pushes and steers only while Grounded and caps horizontal speed.
 * Hard collisions near either character play an impact sound.
 */
using UnityEngine;

public class Script_Voiture : MonoBehaviour
{
    public Transform Driver;
    public Transform[] Passengers;
    public Vector3[] SeatsPos;
    public float ForwardSpeed;
    public float RotateSpeed;
    public bool Grounded;
    public Mesh[] carmesh;

    public GameObject Perso1;
    public GameObject Perso2;

    public Transform[] Shadows;
    public Transform Shadow;
    public Transform[] Wheels;
    public float MaxSpeed;

    // Use this for initialization

    void Start()
    {
        Perso1 = GameObject.Find("Perso1");
        Perso2 = GameObject.Find("Perso2");

        // Top
        transform.GetChild(0).GetChild(0).GetComponent<MeshFilter>().mesh = carmesh[Random.Range(0, carmesh.Length)];


        Shadows = new Transform[4];
        Wheels = new Transform[4];
        // The first four particle systems in child order serve as wheels, so the car needs at
        // least four.
        ParticleSystem[] Parts = GetComponentsInChildren<ParticleSystem>();
        GameObject controller = GameObject.Find("Controller");
        int i = 0;
        for (i = 0; i < 4; i++)
        {
            // Shadows sit under Controller rather than the car, so their world position is only
            // what Update sets.
            Shadows[i] = (Transform)Instantiate(Shadow);
            Wheels[i] = Parts[i].transform;
            Shadows[i].parent = controller.transform;
        }
    }
	
    // Update is called once per frame
    void Update()
    {
        // Wraps the car to the opposite edge when it leaves the square: x below -5000 moves
        // +10000, z above 5000 moves -10000, x above 5000 moves -10000, z below -5000 moves +10000.
        if (transform.position.x < -5000)
            transform.position += Vector3.right * 10000;
        if (transform.position.z > 5000)
            transform.position -= Vector3.forward * 10000;

        if (transform.position.x > 5000)
            transform.position -= Vector3.right * 10000;
        if (transform.position.z < -5000)
            transform.position += Vector3.forward * 10000;

        //ADD DUST
        Grounded = false;
        // Grounded was cleared just above, so it stays true only if some emitter found ground this
        // frame.
        ParticleSystem[] ParticlesVoitures = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < ParticlesVoitures.Length; i++)
        {
            // Emitters named Dust are skipped; each other one emits only within 1 unit of ground
            // and above speed 10.
            if (ParticlesVoitures[i].gameObject.name != "Dust")
            {
                Ray Raydown = new Ray(ParticlesVoitures[i].transform.position, -Vector3.up);
                RaycastHit hitdown;
                bool touchesGround = false;
                if (Physics.Raycast(Raydown, out hitdown, 1))
                {
                    touchesGround = true;
                }
                if ((rigidbody.velocity.magnitude > 10) && touchesGround)
                {
                    ParticlesVoitures[i].enableEmission = true;
                }
                else
                {
                    ParticlesVoitures[i].enableEmission = false;
                }
                if (touchesGround)
                    Grounded = true;
            }
        }

        // AudioSource volume is clamped to 0 to 1, so each fade takes one second.
        if (Passengers[0] != null)
            transform.GetChild(0).GetComponent<AudioSource>().volume += Time.deltaTime;
        else
        {
            transform.GetChild(0).GetComponent<AudioSource>().volume -= Time.deltaTime;
            transform.GetChild(0).GetChild(0).GetComponent<AudioSource>().volume -= Time.deltaTime;
        }


        //Shadows
        int i2;
        for (i2 = 0; i2 < 4; i2++)
        {
            Ray shadowRay = new Ray(Wheels[i2].position, -Vector3.up);
            RaycastHit shadowhit;
            // Each shadow faces along the surface normal and is lifted 0.03 along it so it draws
            // above the ground.
            if (Physics.Raycast(shadowRay, out shadowhit, 1000))
            {
                Shadows[i2].renderer.enabled = true;
                Shadows[i2].position = shadowhit.point;
                Shadows[i2].forward = shadowhit.normal;
                Shadows[i2].position += shadowhit.normal * .03f;
            }
            else
            {
                Shadows[i2].renderer.enabled = false;
            }
        }
    }

    public void Drive(float Forward, float Rotation)
    {
        if (Grounded)
        {
            rigidbody.AddForce(transform.forward * Time.deltaTime * Forward * 1000 * ForwardSpeed);
            // c is the cosine between motion and facing: 1 going forward, -1 reversing, so
            // steering flips in reverse and is zero when standing still.
            float c = Vector3.Dot(rigidbody.velocity.normalized, transform.forward);

            rigidbody.AddTorque(transform.up * Time.deltaTime * Rotation * 5 * RotateSpeed * c);

            // Only horizontal speed is capped: with MaxSpeed 20, velocity (30, -5, 40) has
            // horizontal length 50 and becomes (12, -5, 16).
            rigidbody.velocity = Vector3.ClampMagnitude(new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z), MaxSpeed) + new Vector3(0, rigidbody.velocity.y, 0);


            // Forward 1 gives volume 0.15 and pitch 1.5.
            transform.GetChild(0).GetChild(0).GetComponent<AudioSource>().volume = .3f * Mathf.Abs(Forward) / 2f;
            transform.GetChild(0).GetChild(0).GetComponent<AudioSource>().pitch = .5f + Mathf.Abs(Forward);
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.relativeVelocity.magnitude > 4f)
        {
            // The impact sound plays only if one of the characters is within 40 units.
            if (Mathf.Min(Vector3.Magnitude(Perso1.transform.position - transform.position), Vector3.Magnitude(Perso2.transform.position - transform.position)) < 40f)
                Sound.Manager.ImpactCar.Play(Vector3.zero);
        }
    }
}
