/*
 * Turns a set of particle systems on and off as a one-shot effect and hides the GameObject when it
 * ends. Play shows the object, restarts emission and, if deactivateDelay is positive, schedules
 * Deactivate. Disable stops new emission but leaves live particles running for the given delay
 * before Deactivate hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventParticles : MonoBehaviour {
    [SerializeField]
    private ParticleSystem[] particles;
    [SerializeField]
    private float deactivateDelay;

    private bool isPlaying;

    public bool IsPlaying {
        get { return isPlaying; }
    }

    public void Play() {
        gameObject.SetActive(true);
        // Cancels a Deactivate still pending from an earlier call, so a replay is not hidden
        // partway through.
        StopAllCoroutines();

        for (int i = 0; i < particles.Length; i++) {
            particles[i].enableEmission = true;
            particles[i].Play();
        }
        
        if (deactivateDelay > 0) {
            StartCoroutine(Deactivate(deactivateDelay));
        }
        isPlaying = true;
    }

    public void Disable(float delay) {
        // Unity will not start a coroutine on a destroyed or inactive object, so such calls return
        // early.
        if (this == null || !isActiveAndEnabled)
            return;

        isPlaying = false;
        StopAllCoroutines();
        
        for (int i = 0; i < particles.Length; i++) {
            particles[i].enableEmission = false;
        }
        StartCoroutine(Deactivate(delay));
    }

    IEnumerator Deactivate(float delay) {
        while (delay > 0) {
            delay -= Time.deltaTime;
            yield return null;
        }
        isPlaying = false;

        for (int i = 0; i < particles.Length; i++) {
            particles[i].enableEmission = false;
            particles[i].Stop();
        }

        gameObject.SetActive(false);
        StopAllCoroutines();
    }
}
