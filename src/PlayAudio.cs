/*
 * Hands the clip to Toolkit.PlayAudioClip once delay seconds of frame time pass, then clears it so
 * nothing repeats.
 */
using UnityEngine;

public class PlayAudio : MonoBehaviour {
    public AudioClip clip;
    public AudioSource source;
    public float delay;
    float age;

    void Update() {
        if (clip != null) {   
            age += Time.deltaTime;
            if (age > delay) {
                Toolkit.PlayAudioClip(clip, source, false);
                clip = null;
            }
        }
    }
}
