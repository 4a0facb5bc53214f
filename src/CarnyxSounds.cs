/*
 * Plays a three-part horn sound with a random pitch for each part: a start clip, a looping hold
 * clip, then an end clip. It also sets the animator's Blowing flag. StartPlaying restarts the
 * sequence, and StopPlaying ends the hold so the end clip plays.
 */
using UnityEngine;
using System.Collections;

public class CarnyxSounds : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] startSounds;

    [SerializeField]
    private AudioClip[] holdSounds;

    [SerializeField]
    private AudioClip[] endSounds;

    [SerializeField]
    private AudioSource source;

    [SerializeField]
    private Animator anim;

    private bool playing;

    private Coroutine routine;

    public bool Playing
    {
        get { return playing; }
    }

    public void StartPlaying()
    {
        playing = true;

        // Stopping the earlier routine keeps two sequences from fighting over the one audio
        // source.
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        routine = StartCoroutine(SoundRoutine());

        anim.SetBool("Blowing", true);
    }

    private IEnumerator SoundRoutine()
    {
        source.pitch = Random.Range(0.9f, 1.1f);
        source.clip = startSounds[Random.Range(0, startSounds.Length)];
        source.loop = false;
        source.Play();

        // Waits for the one-shot start clip to finish before switching to the hold loop.
        while (source.isPlaying)
        {
            yield return null;
        }

        source.loop = true;
        source.pitch = Random.Range(0.9f, 1.1f);
        source.clip = holdSounds[Random.Range(0, holdSounds.Length)];
        source.Play();

        // The hold clip keeps looping until StopPlaying clears playing.
        while (playing)
        {
            yield return null;
        }

        source.loop = false;
        source.pitch = Random.Range(0.9f, 1.1f);
        source.clip = endSounds[Random.Range(0, endSounds.Length)];
        source.Play();

        yield return null;
    }

    public void StopPlaying()
    {
        playing = false;

        anim.SetBool("Blowing", false);
    }
}
