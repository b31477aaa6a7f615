/*
 * Runs the rounds and keeps their state across scene loads. When the dragged card is reported, it
 * compares the player card with the card underneath by the current rule. A match adds to the
 * streak, and in regular mode a miss resets it. Either way the background flashes and the scene is
 * reloaded through ButtonManager. In regular mode, reaching max_winning_streak shows the win
 * screen with the rule's text. In endless mode the rule changes after every card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class GameManager : MonoBehaviour
{
    public GameManager.MODE mode;
    public bool endless_version;
    CardScript player_card;
    public GameObject win_screen;
    public GameObject lose_screen;
    SoundManager sound_manager;
    ButtonManager button_manager;
    public int winning_streak = 0;
    SpriteRenderer sr_background;
    public Color basic_bg_color;
    public Color right_bg_color;
    public Color wrong_bg_color;
    public TMP_Text score_text;
    public TMP_Text what_was_the_rule_text;
    public bool finished;
    public int max_winning_streak = 3;
    private String endless_score = " :תונוחצינ";
    private String regular_score = " :תונוחצינ ףצר";

    private String sort_by_number = "רפסמ יפל םיאתהל";
    private String sort_by_color = "עבצ יפל םיאתהל";
    private String sort_by_shape = "הרוצ יפל םיאתהל";
    public enum MODE
    { SHAPE, NUMBER, COLOR }

    private void Awake()
    {
        foreach (GameObject item in GameObject.FindGameObjectsWithTag("GameManager"))
        {
            // Objects kept by DontDestroyOnLoad live in a scene whose buildIndex is -1, so any
            // earlier persistent manager is destroyed and this newer one takes over.
            if (item.scene.buildIndex == -1)
                Destroy(item.gameObject);
        }

        button_manager = gameObject.GetComponent<ButtonManager>();
        sound_manager = gameObject.GetComponent<SoundManager>();

        DontDestroyOnLoad(gameObject);    //don't destory game manager

        finished = false;
        win_screen.SetActive(false);
        lose_screen.SetActive(false);

        mode = (MODE)UnityEngine.Random.Range(0, Enum.GetValues(typeof(MODE)).Length);
    }

    public void SwitchMode()
    {
        MODE lastMode = mode;
        // Redraws until the mode differs, so a switch always changes the rule. With three modes,
        // each redraw has a two in three chance to end the loop.
        do
            mode = (MODE)UnityEngine.Random.Range(0, Enum.GetValues(typeof(MODE)).Length);
        while (mode == lastMode);
        Debug.Log("switch modes 1");
        if (!endless_version)
            return;
        Debug.Log("switch modes 2");
        if (player_card == null)
            return;
        Debug.Log("switch modes 3");
        player_card.GetComponent<DraggingScript>().ChangeCardColor(mode);
        Debug.Log("switch modes 4");
    }

    public void ReloadScene()
    {
        score_text.text= endless_version ? winning_streak + endless_score : winning_streak + regular_score;

        // Undoes the freeze set by victory.
        Time.timeScale = 1f;

        finished = false;
        win_screen.SetActive(false);
        lose_screen.SetActive(false);
    }


    public void UpdateScore() {
       score_text.text= endless_version ? winning_streak + endless_score : winning_streak + regular_score;
    }

    public void ResetScore()
    {
        winning_streak = 0;
    }

    public void ThisCardIsStackedWith(CardScript last_touched_card)
    {
        // Blocks the repeated reports DraggingScript sends every frame while its card rests on
        // another. ReloadScene clears the flag.
        if (finished)
            return;

        finished = true;
        GameObject[] plrs = GameObject.FindGameObjectsWithTag("Player");
        if(plrs.Length<0){
            Debug.Log("cant find players");
            Debug.Break();
        }
        player_card = plrs[0].gameObject.GetComponent<CardScript>();


        // Only the property named by the current mode is compared. For example, in NUMBER mode a
        // player card with 3 shapes matches any card with 3 shapes, whatever its shape or color.
        bool same_card =//הכנסת הכרטיס מקטגוריה מסויימת ובדיקה שהוא תואם לכרטיס שהונח עליו
       (mode == MODE.SHAPE && last_touched_card.shape_num == player_card.shape_num) ||
         (mode == MODE.NUMBER && last_touched_card.number_of_shapes == player_card.number_of_shapes) ||
         (mode == MODE.COLOR && last_touched_card.color_num == player_card.color_num);

        // Switching before the result is handled means the next round's rule is already set, and
        // the player card's tint updates at once.
        if (endless_version)
            SwitchMode();


        if (same_card)
            win();          
        else
            lose();
    }

    public void restart()
    {         
        if (endless_version)
        {
            winning_streak = 0;
            SwitchMode();
        }
    
    }

    void ResetPlayer()
    {
        button_manager.reset();
    }

    IEnumerator ChangeBackgroundColor(Color c)
    {
        GameObject[] lst = GameObject.FindGameObjectsWithTag("background");
        if (lst.Length != 0)
            sr_background = lst[0].GetComponent<SpriteRenderer>();

        // The background is looked up again each time because the reload replaces the scene's
        // objects.
        sr_background.color = c;
        yield return new WaitForSeconds(0.3f);
        sr_background.color = basic_bg_color;
        // Reloads the scene after the 0.3 s flash. This coroutine keeps running through the load
        // because its object persists.
        ResetPlayer();
        

            // This check comes after the reload, so ReloadScene, which hides both screens, cannot
            // hide the win screen shown here. With max 3, three matches in a row raise the streak
            // to 3 and show the win screen, and the streak returns to 0.
            if (!endless_version && winning_streak >= max_winning_streak)
        {  
            winning_streak = 0; 
            victory();
        }
    }

    void win()
    {
        sound_manager.playSFX(SoundManager.SFX.WIN);
        winning_streak += 1;
        StartCoroutine(ChangeBackgroundColor(right_bg_color));
    }

    void victory()
    {
        // Freezing time also stops WaitForSeconds coroutines until ReloadScene sets timeScale back
        // to 1. The Main menu button waits in real time, so it still works on the win screen.
        Time.timeScale = 0f;
        win_screen.SetActive(true);

        switch (mode)
        {
            case MODE.COLOR:
                what_was_the_rule_text.text=sort_by_color;
                break;
            case MODE.SHAPE:
                what_was_the_rule_text.text = sort_by_shape;
                break;
            case MODE.NUMBER:
                what_was_the_rule_text.text = sort_by_number;
                break;
        }
        
        // The next regular round starts with a different rule.
        SwitchMode();
    }

    void lose()
    {
        sound_manager.playSFX(SoundManager.SFX.FAIL);
        // Endless mode keeps its count after a miss, while regular mode starts the streak over.
        if (!endless_version)
            winning_streak = 0;
        StartCoroutine(ChangeBackgroundColor(wrong_bg_color));
    }


}
