using UnityEngine;

public class Cubito : MonoBehaviour {
    public float velocidad;

    private bool isFalling;
    private bool isInWater;

    private Transform myTransform;
    private Rigidbody myRigidbody;
    private float yCaida=-3.5f;
    private GameManagement gameManagement;


    // Use this for initialization
    private void Awake () {
        myTransform = GetComponent<Transform>();
        myRigidbody = GetComponent<Rigidbody>();
        yCaida = GameObject.FindGameObjectWithTag("Water").GetComponent<Transform>().position.y;
        yCaida--;
        gameManagement = GameObject.FindGameObjectWithTag("Scripts").GetComponent<GameManagement>();
	}
	
	/// <summary>
	/// A sliding cube is pushed sideways by the tilt; a falling cube gets only the vertical pull
	/// until it sinks below the water line; in water, a fifth of that pull slows its sinking.
	/// </summary>
	private void FixedUpdate () {
        if (isFalling && !isInWater && myTransform.position.y < yCaida)
            inWater();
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
        gameManagement.OneLessElement();
    }

    public bool getIsFalling()
    {
        return isFalling;
    }

    /// <summary>
    /// Lifting every constraint lets the cube tumble freely once it leaves the platform.
    /// </summary>
    public void SetFalling()
    {
        isFalling = true;
        myRigidbody.constraints = RigidbodyConstraints.None;
    }
}
