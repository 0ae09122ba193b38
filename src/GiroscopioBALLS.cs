/*
 * Turns the device's gyroscope attitude into a clamped tilt for the platform and publishes a
 * matching force vector in the static myOwnGravity for other scripts. Nothing happens until the
 * first touch, which captures the reference attitude and hides the prompt; each later touch
 * recaptures it, recentering the tilt. Each physics step also re-seats every object tagged
 * "OnPlatform" on the platform surface with a downward raycast, and marks the ones whose ray
 * misses as falling through their Pingu component. Start fills the two parallel arrays that
 * FixedUpdate walks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GiroscopioBALLS : MonoBehaviour {

    public Text printText;
    public Transform plataforma;
    private bool comenzar;

    private Quaternion rotacionInicial;

    private Transform[] onPlatformTransforms;
    private Pingu[] onPlatformScripts;

    public static Vector3 myOwnGravity;

    private float velocidadPlataforma = .3f;
    private int inclinacionMaxima = 5;


    void Awake(){

        Input.gyro.enabled = true;
        myOwnGravity = new Vector3(0, 0, 0);

    }

    private void Start()
    {
        GameObject[] onPlatformObjs = GameObject.FindGameObjectsWithTag("OnPlatform");
        onPlatformTransforms = new Transform[onPlatformObjs.Length];
        onPlatformScripts = new Pingu[onPlatformObjs.Length];
        for (int i = 0; i < onPlatformTransforms.Length; i++)
        {
            onPlatformTransforms[i] = onPlatformObjs[i].GetComponent<Transform>();
            onPlatformScripts[i] = onPlatformObjs[i].GetComponent<Pingu>();
        }
    }


    private void FixedUpdate(){

        if (!comenzar)
        {
            if (Input.touchCount == 0)
                return;

            rotacionInicial = Input.gyro.attitude;
            printText.enabled = false;
            comenzar = true;
        }else if(Input.touchCount>0)
            rotacionInicial = Input.gyro.attitude;
	
        Quaternion cuateranion = Input.gyro.attitude;
        // Multiplying by the inverse of the reference attitude gives the rotation relative to the
        // attitude captured at the last touch.
        Quaternion cuateranionSincorregir = Quaternion.Inverse(rotacionInicial);
        Quaternion cuateranionCorregido = cuateranionSincorregir * cuateranion;

        Vector3 rotacion = cuateranionCorregido.eulerAngles;

        // Euler angles arrive as 0..360, so they are negated, wrapped to -180..180 and scaled by
        // 0.3: rotacion.x = 350 gives -350, then 10, then 3 before clamping.
        Vector3 rotacionSinLimite = new Vector3(eulerHasta180(-rotacion.x), 0, eulerHasta180(-rotacion.y)) * velocidadPlataforma;

        Vector3 rotacionLimitada = new Vector3(limitarRot(rotacionSinLimite.x), 0, limitarRot(rotacionSinLimite.z) );

        plataforma.eulerAngles = rotacionLimitada;

        //Pelotaa

        float gravedadZ = - rotacionLimitada.z;
        float gravedadX = rotacionLimitada.x;
        // The x force comes from the negated z tilt and the z force from the x tilt; the vertical
        // pull stays fixed at -500.
        myOwnGravity = new Vector3(gravedadZ, -500, gravedadX);

        //Que el pingu se ajuste a la plataforma iterativamente
        for (int i = 0; i < onPlatformTransforms.Length; i++)
        {
            if (!onPlatformScripts[i].GetIsFalling())
            {
                RaycastHit hit;
                // Lifting by 10 before casting down lets the ray start above the surface even when
                // the tilt has raised it by less than that.
                onPlatformTransforms[i].position = new Vector3(onPlatformTransforms[i].position.x, onPlatformTransforms[i].position.y + 10, onPlatformTransforms[i].position.z);
                Physics.Raycast(onPlatformTransforms[i].position, -Vector3.up, out hit);
                if (hit.collider != null && hit.collider.tag.Equals("PlatformRaycast"))
                {
                    // Puts the object hit.distance below the raised origin, then half its local y
                    // scale higher, so it rests on the hit point.
                    onPlatformTransforms[i].position = new Vector3(onPlatformTransforms[i].position.x, onPlatformTransforms[i].position.y - hit.distance + onPlatformTransforms[i].localScale.y / 2, onPlatformTransforms[i].position.z);
                }
                else
                {
                    // A miss, or a hit on another tag, means the object has left the platform; the
                    // 10-unit lift is undone so it falls from its real height.
                    onPlatformScripts[i].SetFalling();
                    onPlatformTransforms[i].position = new Vector3(onPlatformTransforms[i].position.x, onPlatformTransforms[i].position.y - 10, onPlatformTransforms[i].position.z);
                }
            }
        }

        

    }

    /// <summary>
    /// Wraps an angle by whole turns into -180..180: 350 becomes -10 and -270 becomes 90; angles
    /// already in range are returned unchanged.
    /// </summary>
    private float eulerHasta180(float angle)
    {
        if (Mathf.Abs(angle) > 180)
        {
            if (angle > 0)
            {
                while (angle > 180)
                    angle -= 360;
            }
            else
            {
                while (angle < -180)
                    angle += 360;
            }
        }
        return angle;
    }

    /// <summary>
    /// Clamps to ±inclinacionMaxima, so 7 becomes 5, -6 becomes -5 and 3 stays 3.
    /// </summary>
    private float limitarRot(float rot)
    {

        if(Mathf.Abs(rot) > inclinacionMaxima)
        {
            if(rot>0)
                return inclinacionMaxima;
            else
                return -inclinacionMaxima;
        }
        else
            return rot;
    }


}
