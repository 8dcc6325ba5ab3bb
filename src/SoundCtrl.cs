/*
 * Plays the game's audio. bgmAudio loops the music from Start, and every effect shares otherAudio,
 * so each Play method swaps in its clip by a fixed index in soundList (0 to 6) and cuts off any
 * effect still playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundCtrl : MonoBehaviour {
    public static SoundCtrl instance;
    public AudioSource bgmAudio;
    public AudioSource otherAudio;
    public List<AudioClip> soundList;

    //----------------------------------------------------------
    void Start () {
        instance = this;        
        bgmAudio.Play();
        // Setting loop after Play still applies to the source that is already playing.
        bgmAudio.loop = true;
    }
    
    void Update () {		
	}
    //---------------------------------------------
    public void PlayBtnClick()
    {        
        otherAudio.clip = soundList[0];
        otherAudio.Play();
    }

    public void PlayFinishSmooth()
    {
        otherAudio.clip = soundList[1];
        otherAudio.Play();
    }

    public void PlayInGame()
    {
        otherAudio.clip = soundList[2];
        otherAudio.Play();
    }

    public void PlayInMenu(float delay = 0)
    {
        otherAudio.clip = soundList[3];
        // Only the menu sound can be delayed, given in seconds.
        otherAudio.PlayDelayed(delay);
    }
    /// <summary>
    /// play the clip sound.
    /// </summary>
    public void PlayDoScreen()
    {
        otherAudio.clip = soundList[4];
        otherAudio.Play();
    }

    public void PlayShowResult()
    {
        otherAudio.clip = soundList[5];
        otherAudio.Play();
    }

    public void PlayVipShow()
    {
        otherAudio.clip = soundList[6];
        otherAudio.Play();
    }
}
