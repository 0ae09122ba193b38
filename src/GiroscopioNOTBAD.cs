/*
 * Tilts a platform by summing gyroscope rotation rates each physics step, clamps the tilt to a
 * small range and turns the clamped angles into sideways gravity. Nothing moves until the first
 * touch hides the prompt text. Later touches reset the summed angles to level.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiroscopioNOTBAD : MonoBehaviour
{
    public Text printText;
    public Transform plataforma;
    bool comenzar;
    /// <summary>
    /// Running sum of tilt angles, kept unclamped, so tilting past the limit has to be unwound
    /// before the platform moves back.
    /// </summary>
    Vector3 anterior;
    float velocidadPlataforma = 0.7f;
    int impulsoGravedad = 3;
    int inclinacionMaxima = 8;

    private void Awake() {
        Input.gyro.enabled = true;
        anterior = new Vector3(0, 0, 0);
    }

    private void FixedUpdate() {
        //Espera a tocar
        if (!comenzar) {
            if (Input.touchCount == 0) {
                return;
            }
            else {
                printText.enabled = false;
                comenzar = true;
            }
        }
        else {
            if (Input.touchCount > 0) {
                anterior = new Vector3(0, 0, 0);
            }
        }

        // Rates are added once per fixed step without deltaTime: a rate of 2 on x lowers x by 1.4
        // each step.
        float x = anterior.x - (Input.gyro.rotationRateUnbiased.x * velocidadPlataforma);
        float z = anterior.z - (Input.gyro.rotationRateUnbiased.y * velocidadPlataforma);

        anterior = new Vector3(x, 0, z);

        Vector3 euler = new Vector3(limitarRot(x), 0, limitarRot(z));
        plataforma.eulerAngles = euler;

        // Tilt about z pushes along x and tilt about x pushes along z. At the 8-degree limit
        // sideways gravity is 24 against a downward 100.
        float grav_x = -euler.z;
        float grav_z = euler.x;

        Physics.gravity = new Vector3(grav_x * impulsoGravedad, -100, grav_z*impulsoGravedad);
    }
    
    //Devuelve el ángulo 'rot' entre -180 y 180 grados
    //Y si excede el máximo 'inclinacionMaxima'
    float limitarRot(float rot) {
        // Wraps into -180..180, then clamps to plus or minus inclinacionMaxima: 365 becomes 5 and
        // stays 5, while -200 becomes 160 and clamps to 8.
        if (Mathf.Abs(rot) > 180) {
            if (rot > 0) {
                while (rot > 180) {
                    rot -= 360;
                }
            }
            else {
                while (rot < -180) {
                    rot += 360;
                }
            }
        }
        if(Mathf.Abs(rot) <= inclinacionMaxima) {
            return rot;
        }
        else {
            if (rot > 0) {
                return inclinacionMaxima;
            }
            else {
                return -inclinacionMaxima;
            }
        }
    }
}
