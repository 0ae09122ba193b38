using UnityEngine;

/// <summary>
/// Big cube held still by freezing its x and z position until a bomb pingu pushes it.
/// </summary>
public class CubazoTrigger : MonoBehaviour
{
    Rigidbody myRigidbody;

    void Awake()
    {
        myRigidbody = GetComponent<Rigidbody>();
    }

    public void Pushed()
    {
        myRigidbody.constraints &= ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
    }
}
