// Stands in for the AndroidAudioBypass plug-in: Play() plays the AudioSource on the same object.
using UnityEngine;

namespace AndroidAudioBypass
{
    public class BypassAudioSource : MonoBehaviour
    {
        public void Play()
        {
            GetComponent<AudioSource>().Play();
        }
    }
}
