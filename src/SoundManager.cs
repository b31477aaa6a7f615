using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    AudioSource background_music;
    [SerializeField] private float max_volume_lvl = 0.7f;
    public AudioSource fail_SFX;
    public AudioSource win_SFX;
    public AudioSource button_click_SFX;
    [SerializeField]
    private bool is_muted;
    float time_between_clicks = 0.05f; // prevent toggling mute multiple times in a short period.
    float last_click;
    private bool EnoughTimePassed()
    {
        // Calls less than 0.05 s apart are ignored; realtime is used so a paused timeScale does
        // not block toggling.
        if (Time.realtimeSinceStartup - last_click < time_between_clicks)
            return false;
        last_click = Time.realtimeSinceStartup;
        return true;
    }

    public void PlayButtonSound() { playSFX(SFX.BUTTON); }

    void Start()
    {
        background_music = GetComponent<AudioSource>();
        background_music.volume = max_volume_lvl;
        fail_SFX.volume = max_volume_lvl;
        win_SFX.volume = max_volume_lvl;

        // The saved mute state is used only if the closed_currectly key is 1; otherwise sound
        // starts unmuted.
        // OnApplicationQuit sets the key when the game closes.
        if (PlayerPrefs.GetInt("closed_currectly") == 1)
            is_muted = (PlayerPrefs.GetInt("is_muted") == 1);
        else
            is_muted = false;

        if (is_muted)
            background_music.volume = 0f;
        else
            background_music.volume = max_volume_lvl;

    }

    public void MuteUnMute()
    {
        if (!EnoughTimePassed())
            return;
        last_click = Time.realtimeSinceStartup;

        // The stored value is the new state, the opposite of the current one.
        if (is_muted)
            PlayerPrefs.SetInt("is_muted", 0);
        else
            PlayerPrefs.SetInt("is_muted", 1);

        is_muted = !is_muted;
        if (is_muted)
            background_music.volume = 0f;
        else
            background_music.volume = max_volume_lvl;
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.SetInt("closed_currectly", 1);
    }

    public enum SFX { BUTTON, FAIL, WIN };
    public void playSFX(SFX fx)
    {
        if (is_muted)
            return;
        switch (fx)
        {
            case SFX.BUTTON:
                button_click_SFX.Play();
                break;
            case SFX.FAIL:
                playAudioSourceAndMuteBackgroundMusic(fail_SFX);
                break;
            case SFX.WIN:
                playAudioSourceAndMuteBackgroundMusic(win_SFX);
                break;
            default:
                return;
        }
    }

    private void playAudioSourceAndMuteBackgroundMusic(AudioSource a)
    {
        StartCoroutine(play(a));
    }


    public void startLevel()
    {
        // Stops pending SFX coroutines, which would otherwise restore the music volume later.
        StopAllCoroutines();
        if (is_muted)
            background_music.volume = 0f;
        else
            background_music.volume = max_volume_lvl;
    }

    IEnumerator play(AudioSource a)
    {
        if (is_muted)
            yield break;

        // Music is silenced while the effect plays and restored once it stops, checked every 0.1
        // s of real time, so it also comes back on the win screen, where time is frozen.
        background_music.volume = 0f;
        a.Play();
        do
            yield return new WaitForSecondsRealtime(0.1f);
        while (a.isPlaying);
       
        // Restores the music by the mute state, as startLevel does, in case the player muted during the effect.
        background_music.volume = is_muted ? 0f : max_volume_lvl;
    }
}
