/*
 * Tilts a platform from the phone's attitude relative to the attitude captured at the first touch,
 * and sets gravity from that tilt. Each physics step builds a quaternion from reordered attitude
 * components and takes its rotation relative to the starting one. It then clamps the x and z parts
 * and scales w before assigning the result to the platform. Touches after the first have no
 * further effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiroscopioOLD : MonoBehaviour
{
    public Text printText;
    public Transform plataforma;
    bool comenzar;
    Quaternion rotacionInicial;
    public Quaternion rotacionPlataforma;
    int lentitudPlataforma = 3;
    int impulsoGravedad = 10;

    //Número de 0 a 1 (etc) que determina el máximo ángulo en el que la plataforma se cambiará con la rotación del teléfono
    float inclinacionMaxima = 0.4f;

    private void Awake() {
        Input.gyro.enabled = true;
    }

    private void FixedUpdate() {
        //Espera a tocar
        if (!comenzar) {
            if (Input.touchCount == 0) {
                return;
            }
            else {
                float w = Input.gyro.attitude.w;
                float y = -Input.gyro.attitude.y;
                float z = 0;
                float x = Input.gyro.attitude.x;
                // The double negation leaves y equal to attitude.y, so the result holds attitude w
                // in x, y in y, zero in z and x in w.
                rotacionInicial = new Quaternion(w, -y, z, x);
                printText.enabled = false;
                comenzar = true;
            }
        }


        float respw = Input.gyro.attitude.w;
        float respy = -Input.gyro.attitude.y;
        float respz = 0;
        float respx = Input.gyro.attitude.x;
        // Multiplying the inverse of the starting value by the current one gives the change since
        // the touch, built the same way on both sides.
        Quaternion resp = Quaternion.Inverse(rotacionInicial) * new Quaternion(respw, -respy, respz, respx);

        float resp_x = limitarRot(resp.x);
        float resp_y = 0;
        float resp_z = limitarRot(resp.z);
        // x and z are clamped to plus or minus 0.4, while w is multiplied by lentitudPlataforma
        // rather than clamped.
        float resp_w = resp.w * lentitudPlataforma;

        plataforma.rotation = new Quaternion(resp_x, resp_y, resp_z, resp_w);
        rotacionPlataforma = plataforma.rotation;

        float grav_x = -resp_z;
        // Downward gravity is -100. At the 0.4 clamp, sideways gravity is 4.
        float grav_y = -impulsoGravedad*10;
        float grav_z = resp_x;

        Physics.gravity = new Vector3(grav_x * impulsoGravedad, grav_y, grav_z * impulsoGravedad);
    }

    //Devuelve el ángulo 'rot'<1 o le asigna la inclinación máxima inclinacionMaxima
    float limitarRot(float rot) {
        if (Mathf.Abs(rot) <= inclinacionMaxima) {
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
