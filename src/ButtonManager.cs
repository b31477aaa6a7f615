/*
 * Handles UI button presses. Each handler plays the click effect through the SoundManager on the
 * same object, loads a scene, and then calls the persistent GameManager's ReloadScene so its
 * flags, screens and score text match the fresh scene. LoadScene also records on the GameManager
 * whether the scene being loaded is the endless one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonManager : MonoBehaviour
{
    GameManager gm;
    SoundManager sound_manager;
    DraggingScript player;
    public string main_menu_name;
    public string first_version_name;
    public string second_version_name;

    void Start()
    {
        sound_manager = gameObject.GetComponent<SoundManager>();
        // Takes the first object tagged GameManager. If there is none, gm stays null, which the
        // handlers below check before they use it.
        GameObject[] lst = GameObject.FindGameObjectsWithTag("GameManager");
        if (lst.Length != 0)
            gm = lst[0].GetComponent<GameManager>();

        lst = GameObject.FindGameObjectsWithTag("Player");
        if (lst.Length != 0)
            player = lst[0].GetComponent<DraggingScript>();
    }

    /// <summary>
    /// Any other name, including the main menu, turns endless mode off.
    /// </summary>
    public void LoadScene(string name)
    {
        if (name == second_version_name)
            gm.endless_version = true;
        else
            gm.endless_version = false;
        SceneManager.LoadScene(name);
    }

     public void LoadSceneButton(string name)
     {
         sound_manager.playSFX(SoundManager.SFX.BUTTON);
         SceneManager.LoadScene(name);
     }
    public void reset()
    {
        // Reloads whichever scene is active. The GameManager survives the load, so ReloadScene is
        // then called to clear its finished flag and hide both result screens.
        LoadScene(SceneManager.GetActiveScene().name);
        if (gm != null)
            gm.ReloadScene();
    }

    public void RestartButton()
    {
        sound_manager.playSFX(SoundManager.SFX.BUTTON);
        // restart runs before the reload so the endless streak and rule are reset first.
        if (gm != null)
            gm.restart();
        reset();
    }

    IEnumerator LoadMainMenuAfterClick()
    {
        sound_manager.playSFX(SoundManager.SFX.BUTTON);
        // A short delay lets the click sound start before the scene changes.
        // It counts real time, so it also ends while the win screen has frozen time.
        yield return new WaitForSecondsRealtime(0.1f);

        LoadScene(main_menu_name);
        if (gm != null)
            gm.ReloadScene();
    }
    public void MainMenuButton()
    {
        StartCoroutine(LoadMainMenuAfterClick());

    }

    public void FirstVersionButton()
    {
        sound_manager.playSFX(SoundManager.SFX.BUTTON);
        LoadScene(first_version_name);
        if (gm != null)
        {
            gm.ReloadScene();
            gm.endless_version = false;
        }

       

    }

    public void SecondVersionButton()
    {
        sound_manager.playSFX(SoundManager.SFX.BUTTON);
        LoadScene(second_version_name);
        if (gm != null)
            gm.ReloadScene();

    }
}
