/*
 * Plays background music from a serialized clip array instead of loading files, and hands the
 * AudioSource to the visualizer whenever playback starts. Both LoadMusicFiles overloads only raise
 * MusicLoad, so callers polling that flag continue at once. Playback volume follows GameManager's
 * bgm mute flag: 0 when muted, otherwise full for Play and 0.1 for PlayLock.
 */
using System.Collections;
using System.Collections.Generic;
using Lib.RapidSheetData.Examples;
using UnityEngine;
using UnityEngine.UI;

public class MusicManager2 : MonoBehaviour
{
    [SerializeField] AudioClip[] Musics;
    public AudioSource audioData;
    public bool MusicLoad = false;
    public Text music;
    public GameManager gameManager;
    public Text debug;
    public VisualizerScript Visualizer;
    public void setMusic(string theme,float volume = 1)
    {
            // Themes are 1-based strings: "1" picks Musics[0], and a non-numeric string makes
            // int.Parse throw.
            audioData.clip = Musics[int.Parse(theme) - 1];       
    }

   public IEnumerator LoadMusicFiles(List<MusicData> MusicDatas)
    {
        MusicLoad = true;

        yield return true;
    }

    public void LoadMusicFiles()
    {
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
        // The volume is set after Play starts, reading the mute toggle kept in GameManager.
        if (!gameManager.bgm)
        {
            audioData.volume = 1f;
        }
        else
        {
            audioData.volume = 0f;
        }

        Visualizer.m_audioSource = this.audioData;
    }

    /// <summary>
    /// Same as Play but at a tenth of the volume when not muted.
    /// </summary>
    public void PlayLock()
    {
        audioData.Play();
        if (!gameManager.bgm)
        {
            audioData.volume = 0.1f;
        }
        else
        {
            audioData.volume = 0f;
        }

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
    }

    // Update is called once per frame
    void Update()
    {

    }




}
