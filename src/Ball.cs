using UnityEngine;

public class Ball : MonoBehaviour {
    public float velocidad;

    private bool isFalling;
    private bool isInWater;

    private Transform myTransform;
    private Rigidbody myRigidbody;
    private float yCaida=-3.5f;


    // Use this for initialization
    private void Awake () {
        myTransform = GetComponent<Transform>();
        myRigidbody = GetComponent<Rigidbody>();
	}
	
	/// <summary>
	/// A rolling ball is pushed sideways by the tilt; a falling ball gets only the vertical pull;
	/// in water, a fifth of that pull slows its sinking.
	/// </summary>
	private void FixedUpdate () {
        if (!isInWater)
        {
            if (!isFalling )
                myRigidbody.AddForce(new Vector3(Giroscopio.myOwnGravity.x * velocidad, 0, Giroscopio.myOwnGravity.z * velocidad));
            else
                myRigidbody.AddForce(new Vector3(0, Giroscopio.myOwnGravity.y, 0));
        }
        else
            myRigidbody.AddForce(new Vector3(0, Giroscopio.myOwnGravity.y/5, 0));
    }

    public void inWater()
    {
        myRigidbody.velocity = new Vector3(0, 0, 0);
        isInWater = true;
    }

    public bool getIsFalling()
    {
        return isFalling;
    }

    /// <summary>
    /// Lifting every constraint lets the ball tumble freely once it leaves the platform.
    /// </summary>
    public void setFalling()
    {
        isFalling = true;
        myRigidbody.constraints = RigidbodyConstraints.None;
    }
}
