/*
 * Fades the scene's music source in and out, and on Awake registers itself with GameController as
 * the current music. Fade-ins follow the saved musicVol and music settings; fade-outs end by
 * either pausing or stopping the source.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour
{
    public AudioSource musicSource;

    void Awake()
    {
        GameController.Instance.currentMusic = this;
        StartCoroutine(FadeIn());

    }

    public void Play()
    {
        if (!musicSource.isPlaying)
        {
            StartCoroutine(FadeIn());
        }
    }

    public void Stop()
    {
        StartCoroutine(FadeOut(false));

    }

    public void Pause()
    {
        StartCoroutine(FadeOut(true));
    }

    /// <summary>
    /// Lowers the volume from its current level in three steps of 0.05 s: 0.6 goes to 0.6, 0.4 and
    /// 0.2, then 0, before the source is paused or stopped.
    /// </summary>
    private IEnumerator FadeOut(bool pause = false)
    {
        float toVolume = 0;


        int steps = 3;
        var delta = musicSource.volume / steps;
        for (int i = 0; i < steps; i++)
        {
            musicSource.volume = (steps - i) * delta;
            yield return new WaitForSeconds(0.05f);
        }

        musicSource.volume = toVolume;
        if (pause)
        {
            musicSource.Pause();
        }
        else
        {
            musicSource.Stop();
        }
    }


    private IEnumerator FadeIn()
    {
        yield return new WaitForSeconds(0.1f);
        float toVolume = 0.5f;
        if (PlayerPrefs.HasKey("musicVol")) 
        {
            toVolume = PlayerPrefs.GetFloat("musicVol");
            
        }

        int musicAllowed = 1;
        if (PlayerPrefs.HasKey("music"))
        {
            musicAllowed = PlayerPrefs.GetInt("music");
        }



        // A volume of 0 or music turned off disables the source instead of playing it silently.
        if ((toVolume == 0) || (musicAllowed == 0))
        {
            musicSource.volume = 0;
            musicSource.enabled= false;
            yield break;
        }

        musicSource.volume = 0;
        musicSource.enabled=true;
        musicSource.Play();
        
        // Raises the volume in five steps of 0.05 s: with the default of 0.5 it goes 0, 0.1, 0.2,
        // 0.3, 0.4 and then 0.5.
        int steps = 5;
        var delta = toVolume / steps;
        for (int i = 0; i < steps; i++)
        {
            musicSource.volume = i * delta;
            yield return new WaitForSeconds(0.05f);
        }

        musicSource.volume = toVolume;
    }

}
