/*
 * Streams background music files from the streaming assets bgm folder into a Hashtable keyed by
 * each entry's ThemeID as a string, then plays the clip chosen with setMusic. Start must run
 * before LoadMusicFiles, because it creates the table. MusicLoad turns true only after every file
 * has loaded, and a repeated ThemeID makes Hashtable.Add throw.
 */
using System.Collections;
using System.Collections.Generic;
using Lib.RapidSheetData.Examples;
using UnityEngine;
using UnityEngine.UI;

public class MusicManager : MonoBehaviour
{
    public AudioSource audioData;
    Hashtable AudioClips;
    public bool MusicLoad = false;
    public Text music;
    public Text debug;
    public VisualizerScript Visualizer;
    public void setMusic(string theme)
    {
        // An unknown theme key yields null from the Hashtable, leaving no clip set.
        audioData.clip = (AudioClip)AudioClips[theme];
    }

    public IEnumerator LoadMusicFiles(List<MusicData> MusicDatas)
    {

        foreach (MusicData data in MusicDatas)
            using (WWW www = new WWW(Application.streamingAssetsPath + "/bgm/" + data.FileName))
            {
                yield return www;
                AudioClips.Add(string.Format("{0}", data.ThemeID), www.GetAudioClip());

            }

        MusicLoad = true;
    }


    // pause
    public void pause()
    {
        audioData.Pause();
    }
    // Play
    public void unpause()
    {
        audioData.UnPause();
    }
    public void Play()
    {
        audioData.Play();
        Visualizer.m_audioSource = this.audioData;
    }
    public void Stop()
    {
        audioData.Stop();
        // Clearing the clip means setMusic is needed again before Play.
        audioData.clip = null;
    }

    // Start is called before the first frame update
    void Start()
    {
        MusicLoad = false;

        //get audioData
        audioData = GetComponent<AudioSource>();
        AudioClips = new Hashtable();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
