/*
 * On Start, mutes and stops an AudioSource on this object when AudioManager reports sound effects
 * disabled. It does nothing otherwise or when there is no source.
 */
using UnityEngine;

public class TTAudioSourceHelper : MonoBehaviour
{
    private void Start()
    {
        var source = GetComponent<AudioSource>();
        if(source != null && AudioManager.AreSfxEnabled() == false)
        {
            source.playOnAwake = false;
            source.Stop();
            source.volume = 0;
        }
    }
}
