/*
 * Tells the Pingu component of whatever enters this trigger that it is in water.
 */
using UnityEngine;

public class WaterTrigger : MonoBehaviour
{
    Pingu pingu;

    private void OnTriggerEnter(Collider other) {
        pingu = other.GetComponent<Pingu>();
        pingu.InWater();
    }
}
