/*
 * Plays short sound effects on a fixed array of AudioSources, each PlaySound method bound to one
 * source index. Sources 0 and 4 are shared by three variant clips, one of which PlaySoundRandom_1
 * or PlaySoundRandom_5 picks at random. SoundOn gates every request. It starts false, Start sets
 * it true, and Mute and UnMute toggle it. A request for a source that is still playing is dropped
 * rather than queued or cut in, so a sound cannot restart itself mid-clip and a variant cannot
 * interrupt another on the same source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Defaults to false, so any sound requested before Start runs is silently skipped.
    /// </summary>
    bool SoundOn;
    /// <summary>
    /// The array needs at least ten sources, because the methods below use indexes 0 to 9.
    /// </summary>
    [SerializeField]
    AudioSource[] AudioSource;

    [SerializeField]
    AudioClip sound1_1;
    [SerializeField]
    AudioClip sound1_2;
    [SerializeField]
    AudioClip sound1_3;
    [SerializeField]
    AudioClip sound2;
    [SerializeField]
    AudioClip sound3;
    [SerializeField]
    AudioClip sound4;
    [SerializeField]
    AudioClip sound5_1;
    [SerializeField]
    AudioClip sound5_2;
    [SerializeField]
    AudioClip sound5_3;
    [SerializeField]
    AudioClip sound6;
    [SerializeField]
    AudioClip sound7;
    [SerializeField]
    AudioClip sound8;
    [SerializeField]
    AudioClip sound9;
    [SerializeField]
    AudioClip sound10;

    public void Mute()
    {
        SoundOn = false;
    }

    public void UnMute()
    {
        SoundOn = true;
    }

    public void PlaySoundRandom_1()
    {
        // Next(0, 3) returns 0, 1 or 2, one value for each case.
        int randInt = new System.Random().Next(0, 3);
        switch (randInt)
        {
            case 0:
                PlaySound_1_1();
                break;
            case 1:
                PlaySound_1_2();
                break;
            case 2:
                PlaySound_1_3();
                break;
        }
    }

   

    /// <summary>
    /// The busy check and clip assignment happen before the first yield, so they run at once inside
    /// the StartCoroutine call.
    /// </summary>
    IEnumerator Play(int num, AudioClip sound)
    {
            // The clip is only replaced while the source is idle. Changing the clip of a playing
            // source would cut off the current sound.
            if (!AudioSource[num].isPlaying)
            {
                AudioSource[num].clip = sound;
                AudioSource[num].Play();
            }
        yield return true;

    }

    public void PlaySoundRandom_5()
    {
        int randInt = new System.Random().Next(0,3);
        switch (randInt)
        {
            case 0:
                PlaySound_5_1();
                break;
            case 1:
                PlaySound_5_2();
                break;
            case 2:
                PlaySound_5_3();
                break;
        }
    }

    public void PlaySound_1_1()
    {

        if (SoundOn)
            StartCoroutine(Play(0, sound1_1));

    }

    public void PlaySound_1_2()
    {
        if (SoundOn)
            StartCoroutine(Play(0, sound1_2));
    }
    public void PlaySound_1_3()
    {
        if (SoundOn)
            StartCoroutine(Play(0, sound1_3));
    }
    public void PlaySound_2()
    {
        if (SoundOn)
            StartCoroutine(Play(1, sound2));
    }
    public void PlaySound_3()
    {
        if (SoundOn)
            StartCoroutine(Play(2, sound3));

    }
    public void PlaySound_4()
    {
        if (SoundOn)
            StartCoroutine(Play(3, sound4));
    }
    public void PlaySound_5_1()
    {
        if (SoundOn)
            StartCoroutine(Play(4, sound5_1));
    }
    public void PlaySound_5_2()
    {
        if (SoundOn)
            StartCoroutine(Play(4, sound5_2));
    }
    public void PlaySound_5_3()
    {
        if (SoundOn)
            StartCoroutine(Play(4, sound5_3));
    }
    public void PlaySound_6()
    {
        if (SoundOn)
            StartCoroutine(Play(5, sound6));
    }
    public void PlaySound_7()
    {
        if (SoundOn)
            StartCoroutine(Play(6, sound7));
    }
    public void PlaySound_8()
    {
        if (SoundOn)
            StartCoroutine(Play(7, sound8));
    }
    public void PlaySound_9()
    {
        if (SoundOn)
            StartCoroutine(Play(8, sound9));
    }
    public void PlaySound_10()
    {
        if (SoundOn)
            StartCoroutine(Play(9, sound10));
    }

    // Start is called before the first frame update
    void Start()
    {
        // Sound is enabled here rather than in a field initializer, so requests made before Start
        // are ignored.
        SoundOn = true;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
