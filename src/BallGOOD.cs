/*
 * Each physics step pushes the ball's rigidbody using the static Giroscopio.myOwnGravity vector.
 * Above y = -3.5 it gets the tilt scaled by velocidad plus the vertical pull. Below that height it
 * gets only the vertical pull, and once inWater has been called it gets a fifth of that pull.
 */
using UnityEngine;

public class BallGOOD : MonoBehaviour {

    public float velocidad;

    private bool isInWater;

    private Transform myTransform;
    private Rigidbody myRigidbody;
    private float yCaida = -3.5f;


    // Use this for initialization
    private void Awake()
    {
        myTransform = GetComponent<Transform>();
        myRigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if (!isInWater)
        {
            if(myTransform.position.y > yCaida )
                myRigidbody.AddForce(new Vector3(Giroscopio.myOwnGravity.x * velocidad, Giroscopio.myOwnGravity.y, Giroscopio.myOwnGravity.z * velocidad));
            else
                myRigidbody.AddForce(new Vector3(0, Giroscopio.myOwnGravity.y, 0));
        }
        else
            myRigidbody.AddForce(new Vector3(0,Giroscopio.myOwnGravity.y / 5, 0));
    }

    public void inWater()
    {
        // Zeroing the velocity first makes the weaker in-water pull start from rest.
        myRigidbody.velocity = new Vector3(0, 0, 0);
        isInWater = true;
    }
}
