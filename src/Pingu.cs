using UnityEngine;

public class Pingu : MonoBehaviour {

	public bool isPlayer;
	public float speed = 50f;

	bool touchingPlatform = true;

	float turnSpeed;
	float yWater;

	bool isFalling;
	bool isInWater;

	Vector3 fallAndSwimDirection;
	Vector3 swimStep;
	float lerpSpeed = 0.02f;
	private float _lerpValue;

	Transform myTransform;
	Rigidbody myRigidbody;
	Animator myAnimator;
	ParticleSystem mySnowParticles;
	EllipsoidParticleEmitter myWaterSplash;
	Transform myWaterSplashTransform;
	int touchedPingus;

	public AudioSource myAudioSource;
	public AudioClip splashSound;

	GameManagement gameManagement;

	int touchingWalls;

	void Awake()
	{
		myTransform = GetComponent<Transform>();
		myRigidbody = GetComponent<Rigidbody>();
		myAnimator = GetComponent<Animator>();
		mySnowParticles = GetComponentInChildren<ParticleSystem>();
		myWaterSplash = GetComponentInChildren<EllipsoidParticleEmitter>();
		myWaterSplashTransform = myWaterSplash.GetComponent<Transform>();
		yWater = GameObject.FindGameObjectWithTag("Water").GetComponent<Transform>().position.y;
		// Water level is taken one unit below the water surface so the pingu counts as in water
		// only once it has sunk a little.
		yWater--;
		gameManagement = GameObject.FindGameObjectWithTag("Scripts").GetComponent<GameManagement>();
		
		turnSpeed = 1.5f + Mathf.Abs(speed)/50;

		myAnimator.SetFloat("Random", UnityEngine.Random.value);

		//Guardar las velocidades rotatorias de un pingu dependiendo de su padre. Solo se hace una vez.
		if( transform.parent != null)
		{
			// For a parented pingu, speed is scaled with the parent and the water level is shifted
			// by the parent's y scale instead of a fixed unit.
			speed *= transform.parent.lossyScale.x;
			yWater++;
			yWater -= transform.parent.lossyScale.y;
		}
		
	}


	void FixedUpdate ()
	{
		//Si no está flotando en el agua.

		if(!isInWater)
		{
			//Si no está volando.
			if(!isFalling)
			{
				//Membrana fuerza de la gravedad aplicada.
				myRigidbody.AddForce(new Vector3(Giroscopio.myOwnGravity.x * speed, 0, Giroscopio.myOwnGravity.z * speed));
				
				//Aqui acaban las similitudes

				//El movimiento de rotación no se para hasta que haya caído.
				if(myRigidbody.constraints != RigidbodyConstraints.FreezeAll)
				{
					//Calcula la rotación en euler negativa o positiva ( va a la izquierda o a la derecha)
					Vector3 direccionActual = Vector3.Normalize(new Vector3(myTransform.forward.x, 0, myTransform.forward.z));

					Vector3 direccionInclinacion = Vector3.Normalize(new Vector3(Giroscopio.myOwnGravity.x, 0, Giroscopio.myOwnGravity.z));

					// A negative speed makes the pingu move against gravity, so it must also turn
					// toward the opposite direction.
					if(speed < 0)
					{
						direccionInclinacion *= -1;
					}

					// Sign of the cross product's y tells whether to turn left or right toward the
					// slope; its size shrinks as the heading lines up.
					float sentidoEuler = Vector3.Cross(direccionActual, direccionInclinacion).y;
					float giroEuler = turnSpeed * sentidoEuler;
					myTransform.eulerAngles = new Vector3(myTransform.eulerAngles.x, myTransform.eulerAngles.y + (giroEuler), myTransform.eulerAngles.z);

					/* SOLUCION A LAS OSCILACIONES DE LOS ANGULOS MENORES
					Revisa si el nuevo vector va en el mismo sentido que el anterior, por eso no es exacto, puede ocurrir que pase un poquito y se quede ahí oscilando.
					Es por eso que hace un grado más de rotación, para comprobar que con ese último grado se iba a pasar y por eso se queda comprobando entre dos diferencias
					*/

					direccionActual = Vector3.Normalize(new Vector3(myTransform.forward.x, 0, myTransform.forward.z));

					float sentidoEuler2 = Vector3.Cross(direccionActual, direccionInclinacion).y;

					// If one turn step flips the sign the pingu went past the target, so the step
					// is undone to stop it oscillating around a small angle.
					if ((sentidoEuler > 0 && sentidoEuler2 < 0) || (sentidoEuler < 0 && sentidoEuler2 > 0))
					{
						myTransform.eulerAngles = new Vector3(myTransform.eulerAngles.x, myTransform.eulerAngles.y - (giroEuler), myTransform.eulerAngles.z);   //como ha pasao el uno que se ponga encima del otro
					}
				}
			}
			else //Está cayendo.
			{
				if(myTransform.position.y < yWater) //Si toca el agua se sumerge.
				{
					InWater();
				}
				else
				{
					// While already falling faster than 1 unit per second, only the base gravity
					// is added; slower, it also gets extra gravity and a push outward from the
					// platform.
					if(myRigidbody.velocity.y < -1)
					{
						//Nada
					}
					else
					{
						myRigidbody.velocity += fallAndSwimDirection/4;
						myRigidbody.AddForce(new Vector3(0, Giroscopio.myOwnGravity.y, 0));
					}
					myRigidbody.AddForce(new Vector3(0, Giroscopio.myOwnGravity.y, 0));

					// Against a wall the pingu is lifted and pushed outward with its vertical
					// speed cancelled, so it slides off the wall instead of sticking.
					if(touchingWalls > 0)
					{
						transform.position += new Vector3(0, 0.1f, 0);
						myRigidbody.velocity += fallAndSwimDirection;
						myRigidbody.velocity -= new Vector3(0, myRigidbody.velocity.y, 0);
					}

					// Splash and sound start within 1.5 units above the water; the clip check
					// makes the sound start once.
					if(myTransform.position.y < yWater + 1.5f)
					{
						myWaterSplashTransform.eulerAngles = new Vector3(0,0,0); 
						myWaterSplash.Emit(25);

						if(!InterfaceScript.MuteEffects() && myAudioSource.clip != splashSound)
						{
							myAudioSource.clip = splashSound;
							myAudioSource.Play();
						}
					}
				}
			}
		}
		else
		{
			if(!touchingPlatform)
			{
				// Swimming away from the platform, the pingu drifts outward and eases down to
				// water level, the easing rising by 0.02 per step and capped at 0.8.
				myTransform.position += swimStep;
			
				if(myTransform.position.y != yWater)
				{
					myTransform.position = new Vector3(myTransform.position.x, Mathf.MoveTowards(myTransform.position.y, yWater, swimStep.magnitude * lerpValue) , myTransform.position.z);
					lerpValue += lerpSpeed;
				}
			}
			else
			{
				// Still under the platform, it moves slower and sinks to pass beneath it.
				myTransform.position += swimStep/5;
				myTransform.position -= new Vector3(0, swimStep.magnitude, 0);
				lerpValue += lerpSpeed;
			}
			
			myTransform.forward = Vector3.RotateTowards(myTransform.forward, fallAndSwimDirection, 0.03f, 1);//Busca la dirección a la que está el congelador.
		}
	}

	public void InWater()
	{
		myAnimator.SetTrigger("Nadar");
		// Freezing all constraints also stops the turning code, which is skipped for FreezeAll.
		myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		myRigidbody.velocity = new Vector3(0, 0, 0);
		isInWater = true;
		if(isPlayer)
		{
			gameManagement.PlayerInWater();
		}
		else
		{
			gameManagement.OneLessElement();
		}
	}

	public bool GetIsFalling()
	{
		return isFalling;
	}

	public void SetFalling()
	{
		isFalling = true;
		myRigidbody.constraints = RigidbodyConstraints.None;

		// Fall and swim direction come from the horizontal velocity at the moment of leaving the
		// platform; the swim step is a twelfth of it.
		fallAndSwimDirection = Vector3.Normalize(new Vector3(myRigidbody.velocity.x, 0, myRigidbody.velocity.z));
		swimStep = fallAndSwimDirection/12;

		mySnowParticles.Stop();

		if(isPlayer)
		{
			gameManagement.PlayerIsFalling();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.GetComponent<Pingu>() != null)
		{

			// The impact animation plays only on the first touching pingu; the counter keeps
			// overlapping contacts from retriggering it.
			if(touchedPingus == 0)
			{
				myAnimator.SetTrigger("Impacto");
			}

			touchedPingus++;
		}
		if(other.tag == "PlatformCollider")
		{
			touchingPlatform = true;
			lerpValue = 0;
		}
		if(other.tag == "Pared")
		{
			touchingWalls++;
		}
		
	}

	void OnTriggerExit(Collider other)
	{
		if(other.GetComponent<Pingu>() != null)
		{
			touchedPingus--;
		}
		if(other.tag == "PlatformCollider")
		{
			touchingPlatform = false;
			lerpValue = 0;
		}
		if(other.tag == "Pared")
		{
			touchingWalls--;
		}
	}

	private float lerpValue{
		get{
			// Easing factor is capped at 0.8 however long it keeps increasing.
			return Mathf.Min(0.8f, _lerpValue);
		}
		set{
			_lerpValue = value;
		}
	}

	
}
