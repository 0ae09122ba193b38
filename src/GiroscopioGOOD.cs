/*
 * Turns the gyroscope attitude into a clamped platform tilt and a static myOwnGravity vector. It
 * does this without managing any objects on the platform. The first touch captures the reference
 * attitude and hides the prompt. Later touches recenter the tilt, and each physics step applies
 * the result. The relative angle is scaled by 0.6 and clamped to ±10, so a 10° tilt becomes 6 and
 * a 20° tilt becomes 12, clamped to 10. The vertical pull is a fixed -1000.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiroscopioGOOD : MonoBehaviour {

    public Text printText;
    public Transform plataforma;
    private bool comenzar;

    private Quaternion rotacionInicial;

    public static Vector3 myOwnGravity;

    private float velocidadPlataforma = .6f;
    private int inclinacionMaxima = 10;


    void Awake()
    {

        Input.gyro.enabled = true;
        myOwnGravity = new Vector3(0, 0, 0);

    }

    private void FixedUpdate()
    {
        if (!comenzar)
        {
            if (Input.touchCount == 0)
                return;

            rotacionInicial = Input.gyro.attitude;
            printText.enabled = false;
            comenzar = true;
        }
        else if (Input.touchCount > 0)
            rotacionInicial = Input.gyro.attitude;


        Quaternion cuateranion = Input.gyro.attitude;
        // The inverse of the reference attitude turns the current attitude into a rotation
        // relative to the last touch.
        Quaternion cuateranionSincorregir = Quaternion.Inverse(rotacionInicial);
        Quaternion cuateranionCorregido = cuateranionSincorregir * cuateranion;

        Vector3 rotacion = cuateranionCorregido.eulerAngles;

        Vector3 rotacionSinLimite = new Vector3(eulerHasta180(-rotacion.x), 0, eulerHasta180(-rotacion.y)) * velocidadPlataforma;

        Vector3 rotacionLimitada = new Vector3(limitarRot(rotacionSinLimite.x), 0, limitarRot(rotacionSinLimite.z));

        plataforma.eulerAngles = rotacionLimitada;

        //Pelotaa

        float gravedadZ = -rotacionLimitada.z;
        float gravedadX = rotacionLimitada.x;
        myOwnGravity = new Vector3(gravedadZ, -1000, gravedadX);

    }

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
    /// Returns ±10 for any magnitude above 10 and passes smaller values through.
    /// </summary>
    private float limitarRot(float rot)
    {

        if (Mathf.Abs(rot) > inclinacionMaxima)
        {
            if (rot > 0)
                return inclinacionMaxima;
            else
                return -inclinacionMaxima;
        }
        else
            return rot;
    }

}
