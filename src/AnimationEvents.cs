/*
 * Disables the assigned camera when an animation event calls it.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
    public Camera mainCamera;

    public void DeactiveMainCamera()
    {
        mainCamera.enabled = false;
    }
}
