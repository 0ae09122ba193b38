/*
 * Runs a bomb penguin. When another penguin touches it while it is not falling, it grows to four
 * times its scale and shoves each penguin or cube it touches away from its centre along the
 * ground. It then shrinks back and can go off again. While not inflating, it keeps a list of
 * touching cubes so they are pushed the moment it goes off. The pushed array stops one object
 * being pushed twice in one inflation.
 */
using UnityEngine;
using System.Linq;
using AndroidAudioBypass;

public class PinguBomba : MonoBehaviour
{
	private Transform myTransform;
	private Pingu myScript;
	/// <summary>
	/// Starts as NORMAL, the enum's first value.
	/// </summary>
	private State state;
	private float velInflate = 20;
	private float velDeflate = 5;
	private float pushStrength = 35000;
	private Vector3 initialScale, maxScale, vectorInflate, vectorDeflate;
	/// <summary>
	/// Sets the capacity of pushed, which is the number of OnPlatform objects found at Start.
	/// </summary>
	private int numPushingTargets;
	private int indexPushed;
	private GameObject[] pushed;
	private System.Collections.ArrayList cubesInContact;
	public AudioSource myBoom;
	bool isAndroid;
	BypassAudioSource myBuumAndroid;

	void Start()
	{
		myTransform = GetComponent<Transform>();
		myScript = GetComponent<Pingu>();
		initialScale = myTransform.localScale;
		maxScale = initialScale * 4;
		vectorInflate = new Vector3(1, 1, 1) * velInflate;
		vectorDeflate = new Vector3(-1, -1, -1) * velDeflate;
		numPushingTargets = GameObject.FindGameObjectsWithTag("OnPlatform").Length;
		pushed = new GameObject[numPushingTargets];
		cubesInContact = new System.Collections.ArrayList();
		
		isAndroid = Application.platform == RuntimePlatform.Android;
		if(isAndroid)
		{
			myBuumAndroid = GetComponent<BypassAudioSource>();
		}

		if( transform.parent != null)
		{
			// Scales the push with the parent. For example, a parent x scale of 0.5 gives 17500.
			pushStrength *= transform.parent.lossyScale.x;
		}
		
	}

	void Update()
	{
		switch (state)
		{
			case State.NORMAL:
				
				break;
			case State.INFLATING:
				myTransform.localScale += vectorInflate * Time.deltaTime;
				// Only x is compared. From a starting scale of 1, it grows 20 units a second and
				// reaches 4 in about 0.15 s, then takes about 0.6 s to shrink back at 5 a second.
				if(myTransform.localScale.x >= maxScale.x)
				{
					state = State.DEFLATING;
					pushed = new GameObject[numPushingTargets];//Para que pueda empujar a los demas otra vez.
					indexPushed = 0;
				}
				break;
			case State.DEFLATING:
				myTransform.localScale += vectorDeflate * Time.deltaTime;
				if (myTransform.localScale.x <= initialScale.x)
				{
					state = State.NORMAL;
					// Snaps to the exact starting scale, because the last frame's step can
					// overshoot below it.
					myTransform.localScale = initialScale;
				}
				break;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(state != State.INFLATING && other.GetComponentInParent<Cubito>() != null)
		{
			if(cubesInContact.Contains(other.gameObject))
			{
				cubesInContact.Remove(other.gameObject);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Cube contacts are tracked only outside inflation; while inflating, cubes are pushed
		// directly below instead.
		if(state != State.INFLATING && other.GetComponentInParent<Cubito>() != null)
		{
			if(!cubesInContact.Contains(other.gameObject))
			{
				cubesInContact.Add(other.gameObject);
			}
		}

		//Si es normal me ha tocado un pingu
		if(state == State.NORMAL && other.GetComponent<Pingu>() != null && !myScript.GetIsFalling())
		{
			state = State.INFLATING;
			if(!InterfaceScript.MuteEffects())
			{
				
				if(isAndroid){

					myBuumAndroid.Play();

				}
				else
				{
					myBoom.Play();
				}

			}
			// Cubes already inside the trigger raise no new enter event as the bomb grows, so they
			// are pushed here and the list is emptied.
			foreach(GameObject cube in cubesInContact)
			{
				PushWithExplosionTo(cube);
			}
			cubesInContact = new System.Collections.ArrayList();
		}

		//Si estoy empujando
		if(state == State.INFLATING)
		{
			// This also runs in the same call that set off the bomb, so the penguin that touched
			// it is pushed straight away.
			if(other.GetComponent<Pingu>() != null || other.GetComponentInParent<Cubito>() != null)//Si se trata de un empujable
			{
				if(!pushed.Contains(other.gameObject))
				{
					PushWithExplosionTo(other.gameObject);
				}
			}
		}
	}

	void PushWithExplosionTo(GameObject victim)
	{
		//Empujarlo lejos de mi
		Vector3 victimPosition = victim.GetComponent<Transform>().position;
		// Only the horizontal part is kept and normalised, so the push has the same strength at
		// any distance.
		Vector3 pushDirection = victimPosition - myTransform.position;

		//Normalizarlo
		pushDirection = Vector3.Normalize(new Vector3 (pushDirection.x, 0, pushDirection.z));
		//Añadirle la fuerza
		pushDirection *= pushStrength;

		CubazoTrigger cubo = victim.GetComponentInParent<CubazoTrigger>();
		if(cubo != null)
		{
			// Lets the cube's own trigger script know it was hit by the blast.
			cubo.Pushed();
		}

		if(victim.GetComponent<Pingu>() != null)
		{
			victim.GetComponent<Rigidbody>().AddForce(pushDirection);
		}
		else
		{
			// A cube's collider may sit below the object holding its Rigidbody, so the lookup
			// searches from the collider upward.
			victim.GetComponentInParent<Rigidbody>().AddForce(pushDirection);
		}
		

		//Guardar que lo he pusheado
		pushed[indexPushed] = victim;
		indexPushed++;
	}

	private enum State { NORMAL, INFLATING, DEFLATING };
}
