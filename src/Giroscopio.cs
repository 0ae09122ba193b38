using UnityEngine;
using UnityEngine.UI;

public class Giroscopio : MonoBehaviour
{
	public static Vector3 myOwnGravity;

	Transform platform;
	public Text auxiliarText;
	bool gyroscope;
	public GameObject accelerometerWrongInclinationAlert;
	float platformSpeed = 0.3f;
	int maxInclination = 5;

	bool start;

	Quaternion initialRotation;
	Vector3 previousVectorLowPassFilter;

	Transform[] onPlatformTransforms;
	Animator[] onPlatformAnimators;
	bool[] onPlatformIsFalling;
	bool[] onPlatformIsPingu;
	public LayerMask layerMask;

	void Awake()
	{
		// En ordenador.
		if (!SystemInfo.supportsGyroscope)
		{
			StaticData.OptionsData.gyroscope = false;
		}

		// En móvil.
		if (StaticData.OptionsData.gyroscope)
		{
			gyroscope = true;
			Input.gyro.enabled = true;
		}
		else
		{
			gyroscope = false;
		}

		myOwnGravity = new Vector3(0, 0, 0);
	}


	void Start()
	{
		// PLATFORM
		platform = GameObject.FindGameObjectWithTag("Platform").transform;

		// ON PLATFORM
		GameObject[] onPlatformObjs = GameObject.FindGameObjectsWithTag("OnPlatform");
		onPlatformTransforms = new Transform[onPlatformObjs.Length];
		onPlatformAnimators = new Animator[onPlatformObjs.Length];
		onPlatformIsFalling = new bool[onPlatformObjs.Length];
		onPlatformIsPingu = new bool[onPlatformObjs.Length];
		for (int i = 0; i < onPlatformTransforms.Length; i++)
		{
			onPlatformTransforms[i] = onPlatformObjs[i].GetComponent<Transform>();
			onPlatformAnimators[i] = onPlatformObjs[i].GetComponent<Animator>();
			onPlatformIsFalling[i] = false;
			onPlatformIsPingu[i] = onPlatformTransforms[i].GetComponent<Pingu>() != null;
		}

		GetComponent<GameManagement>().SetNumElementos(onPlatformObjs.Length);
	}


	void FixedUpdate()
	{
		if (!start)
		{
			return;
		}

		if (Input.touchCount > 0)
		{
			Recalibrate();
		}
		
		// Obtenemos la rotación actual.
		Quaternion currentRot = Quaternion.Inverse(initialRotation) * CurrentDeviceRotation();
		Vector3 currentEulerAngles = currentRot.eulerAngles;


		// Definimos el vector de rotación
		Vector3 desiredRot;
		if (gyroscope)
		{
			// Gyro attitude x/y map to platform x/z tilt; both are folded into -180..180 first so
			// a small tilt near 360 degrees becomes a small negative angle instead of a huge one.
			desiredRot = new Vector3(eulerUntil180(-currentEulerAngles.x), 0, eulerUntil180(-currentEulerAngles.y)) * platformSpeed;
		}
		else
		{
			desiredRot = new Vector3(eulerUntil180(-currentEulerAngles.y), 0, eulerUntil180(currentEulerAngles.x)) * platformSpeed;
			// The accelerometer angles come from the acceleration vector scaled by 180, so they
			// are far larger than gyro angles; the extra 0.33 factor brings them closer to the
			// gyro range before clamping.
			desiredRot *= 0.33f;
		}

		// Each tilt axis is clamped to plus or minus maxInclination, e.g. a desired 12.6 becomes 5
		// and -7 becomes -5.
		Vector3 rot = new Vector3(limitRot(desiredRot.x), 0, limitRot(desiredRot.z));

		Vector3 initialPlatformRot = platform.eulerAngles;
		platform.eulerAngles = rot;

		// Gravity leans the same way the platform tilts: rotation about z pushes along -x and
		// rotation about x pushes along +z. The fixed -500 is the vertical pull read by falling
		// pingus.
		float gravityX = -rot.z;
		float gravityZ = rot.x;
		myOwnGravity = new Vector3(gravityX, -500, gravityZ);

		
		// Pivot used after the new tilt is applied; the loop below computes its own pivot under
		// the old tilt for comparison.
		Vector3 pointToRotateAround = platform.position + platform.up * platform.lossyScale.y;

		for (int i = 0; i < onPlatformTransforms.Length; i++)
		{
			//Si el pingu ya se ha caido, no lo mueve la plataforma.
			if (!onPlatformIsFalling[i])
			{
				float Old_magnitude = 0;
				float Old_angle = 0;
				Vector3 angleSign = platform.up;

				//Si es pingu, comprobamos si está volando. Si está volando, lo mantenemos en la misma posición. Un cubo nunca vuela.
				if (!onPlatformIsPingu[i] || (onPlatformIsPingu[i] && !onPlatformAnimators[i].enabled))
				{
					// Distance and angle are measured under the previous tilt so the object can be
					// put back at the same radius and angle after snapping to the new surface.
					Old_magnitude = Vector3.Magnitude(onPlatformTransforms[i].position - platform.position);

					// The platform is briefly set back to its old rotation only to measure against
					// it, then restored; the order matters because platform.up and forward are
					// read in between.
					platform.eulerAngles = initialPlatformRot;
					Vector3 oldPointToRotateAround = platform.position + platform.up * platform.lossyScale.y;
					Old_angle = Vector3.Angle(onPlatformTransforms[i].position - oldPointToRotateAround, platform.forward);

					platform.eulerAngles = rot;

					//Tambien calculamos en que dirección gira. Para girar en la otra al rotar en rotatearAlrededor
					if (Vector3.Cross(onPlatformTransforms[i].position - oldPointToRotateAround, platform.forward).y < 0)
					{
						angleSign *= -1;
					}
				}
				

				//Hace un raycast para ver la nueva posición
				RaycastHit hit;
				// Ray starts 10 units above along platform.up and reaches 15, so it finds the
				// surface under the object even after the tilt moved it. A miss means the object
				// is off the platform.
				Physics.Raycast(onPlatformTransforms[i].position + platform.up * 10, -platform.up, out hit, 15, layerMask);

				if (hit.collider != null)
				{
					//Pone el pingu/cubito en su sitio 
					// Lo rota (Se alinea con la nueva normal del cubo)
					float tempYRotation = onPlatformTransforms[i].eulerAngles.y;

					// Aligns the object with the platform normal while keeping its own heading:
					// the stored yaw is reapplied relative to the fixed 180.
					onPlatformTransforms[i].eulerAngles = new Vector3(-platform.eulerAngles.x, 180, -platform.eulerAngles.z);
					onPlatformTransforms[i].Rotate(new Vector3(0, tempYRotation - 180, 0));

					//Cambia la posición al hit.point (que es la posición del rayo tocada).
					onPlatformTransforms[i].position = hit.point;

					//Si miraba dentro de la plataforma a través de la normal se moverá.
					if (!onPlatformIsPingu[i] || (onPlatformIsPingu[i] && !onPlatformAnimators[i].enabled))
					{
						//Se acerca a la posición original
						Vector3 posDistance = onPlatformTransforms[i].position - platform.position;
						// Pulls the hit point back to the old distance from the platform centre,
						// so tilting alone does not drift objects inward or outward.
						onPlatformTransforms[i].position = platform.position + posDistance.normalized * Old_magnitude;

						//Rota alrededor del centro de la plataforma
						float New_angle = Vector3.Angle(onPlatformTransforms[i].position - pointToRotateAround, platform.forward);
						onPlatformTransforms[i].RotateAround(pointToRotateAround, angleSign, New_angle - Old_angle);
					}

					//Si no es un pingu, pone el forward del cubo en la dirección de su movimiento.
					if (!onPlatformIsPingu[i])
					{
						onPlatformTransforms[i].eulerAngles = new Vector3(onPlatformTransforms[i].eulerAngles.x, 180, onPlatformTransforms[i].eulerAngles.z);
					}
				}
				//Si no ha tocado nada el rayo, y no es pingu , SE CAE.
				else
				{
					if (onPlatformIsPingu[i])
					{
						onPlatformTransforms[i].GetComponent<Pingu>().SetFalling();
					}
					else
					{
						onPlatformTransforms[i].GetComponent<Cubito>().SetFalling();
					}
					// Marked once so later frames never move a fallen object with the platform
					// again and SetFalling is called only once.
					onPlatformIsFalling[i] = true;
				}
			}
		}
	}


	//Devuelve el angulo en unidades entre -180 a 180
	public static float eulerUntil180(float angle)
	{
		// Only angles beyond plus or minus 180 are wrapped, e.g. 350 becomes -10 and -190 becomes
		// 170.
		if (Mathf.Abs(angle) > 180)
		{
			if (angle > 0)
			{
				while (angle > 180)
				{
					angle -= 360;
				}
			}
			else
			{
				while (angle < -180)
				{
					angle += 360;
				}
			}
		}

		return angle;
	}

	float limitRot(float rot)
	{
		if (Mathf.Abs(rot) > maxInclination)
		{
			if (rot > 0)
			{
				return maxInclination;
			}
			else
			{
				return -maxInclination;
			}
		}
		else
		{
			return rot;
		}
	}

	public void Recalibrate()
	{
		// Current device pose becomes the neutral tilt; FixedUpdate calls this on every frame with
		// a touch, so holding a finger keeps the platform flat.
		initialRotation = CurrentDeviceRotation();
	}

	Quaternion CurrentDeviceRotation()
	{
		if (gyroscope)
		{
			return Input.gyro.attitude;
		}
		else
		{
			Vector3 currentDeviceVector3 = Input.acceleration.normalized;

			//El vector se da la vuelta en el éditor (la inclinación que marca está al reves) pero la fuerza de gravedad no.
			//Si te da la vuelta el éditor, te la da la vuelta el móvil.
			if (currentDeviceVector3.z > 0)
			{
				currentDeviceVector3 *= -1;
			}

			// Warns when the device is held too upright: below 0.5 on z the gravity reading no
			// longer tells tilt well.
			accelerometerWrongInclinationAlert.SetActive(Mathf.Abs(currentDeviceVector3.z) < 0.5f);

			Quaternion nuevaRotacion = Quaternion.Euler(LowPassFilter(currentDeviceVector3 * 180));
			return nuevaRotacion;
		}
	}

	public void StartButton()
	{
		Recalibrate();
		start = true;
		//Hace que todos los pingus quieran saltar
		for (int i = 0; i < onPlatformAnimators.Length; i++)
		{
			if (onPlatformIsPingu[i])
			{
				onPlatformAnimators[i].SetTrigger("Salto");
			}
		}
		GetComponent<GameManagement>().StartCountingTime();
		GetComponent<InterfaceScript>().WhenGameStarts();
	}

	public bool DidGameStart()
	{
		return start;
	}

	Vector3 LowPassFilter(Vector3 vector)
	{
		float smoothness = 0.25f;
		// An all-zero previous value means nothing is stored yet, so the first sample is taken as
		// is and not lerped up from zero.
		if (previousVectorLowPassFilter == default(Vector3))
		{
			previousVectorLowPassFilter = vector;
		}
		// Each call moves 25 percent toward the new reading, e.g. previous 0 and new 100 on an
		// axis gives 25, then 43.75.
		Vector3 result = Vector3.Lerp(previousVectorLowPassFilter, vector, smoothness);
		previousVectorLowPassFilter = result;
		return result;
	}
}
