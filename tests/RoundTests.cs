/*
 * Tests of play rounds: a drop is judged against the hidden rule, the scene is dealt again, three
 * wins end a regular game, and in the endless game each drop changes the rule and its hint
 * colours. Match and Miss compute the right and a wrong table card from the player card and the
 * manager's current rule, and the tests play through Game.Command, waiting 0.3 seconds after a
 * drop so that the round can finish before the next one.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static GameManager;

public class RoundTests : GameTest
{
    // The table card (1 to 4) that shares the player card's value under the hidden rule.
    static int Match()
    {
        CardScript card = Player.GetComponent<CardScript>();
        // Table card k holds value k - 1 under every rule, so for NUMBER with 3 shapes this gives
        // 3, and for SHAPE with shape_num 0 it gives 1.
        return 1 + Manager.mode switch { MODE.SHAPE => card.shape_num, MODE.NUMBER => card.number_of_shapes - 1, _ => card.color_num };
    }

    /// <summary>
    /// The next card round the table, never the match: 4 gives 1, 2 gives 3.
    /// </summary>
    static int Miss() => Match() % 4 + 1;

    static Color Background => GameObject.FindGameObjectsWithTag("background")[0].GetComponent<SpriteRenderer>().color;

    static void WinRegularGame()
    {
        Game.Command("FirstVersionButton");
        for (int i = 0; i < 3; i++)
        {
            Game.Command("drop " + Match());
            // Together with the four frames of the drop, the scene has had 0.5 seconds to deal
            // again before the next drop.
            Game.Command("wait 0.3");
        }
    }

    [Fact]
    public void DraggingShowsThePickedSpriteAndFollowsTheMouseOnThePlane()
    {
        Game.Command("FirstVersionButton");
        DraggingScript drag = Player.GetComponent<DraggingScript>();
        Player.SendMessage("OnMouseDown");
        Assert.True(drag.picked_sprite.activeSelf);
        Assert.False(drag.not_picked_sprite.activeSelf);
        Input.mousePosition = new Vector3(2, 1, 0);
        Game.Frames(1);
        // After one frame the held card stands at the mouse position, since the camera maps it
        // straight onto the world point.
        Assert.Equal(new Vector3(2, 1, 0), Player.transform.position);
        Player.SendMessage("OnMouseUp");
        Assert.True(drag.not_picked_sprite.activeSelf);
        Assert.False(drag.picked_sprite.activeSelf);
    }

    [Fact]
    public void RegularDropIsJudgedByTheRuleThenTheSceneIsDealtAfresh()
    {
        Game.Command("FirstVersionButton");
        GameManager gm = Manager;
        SoundManager sound = gm.GetComponent<SoundManager>();
        GameObject player = Player;
        Game.Command("drop " + Match());
        // Four frames after the drop are 0.2 seconds, inside the half-second clip, so the win
        // sound still plays.
        Assert.True(sound.win_SFX.isPlaying);
        Assert.Equal(1, gm.winning_streak);
        Assert.Equal(gm.right_bg_color, Background);

        Game.Command("wait 0.3");
        Assert.Equal(gm.basic_bg_color, Background);
        Assert.NotSame(player, Player);
        // The score text begins with the streak.
        Assert.StartsWith("1 ", gm.score_text.text);

        Game.Command("drop " + Miss());
        Assert.True(sound.fail_SFX.isPlaying);
        Assert.Equal(0, gm.winning_streak);
        Assert.Equal(gm.wrong_bg_color, Background);
        Game.Command("wait 0.3");
        Assert.StartsWith("0 ", gm.score_text.text);
    }

    [Fact]
    public void ThreeMatchesWinTheRegularGameAndRestartPlaysOn()
    {
        GameManager gm = Manager;
        MODE rule = gm.mode;
        WinRegularGame();
        Assert.True(gm.win_screen.activeSelf);
        // The rule text is the private field "sort_by_" plus the rule's lower-case name, for
        // example sort_by_shape for SHAPE.
        string named = (string)typeof(GameManager).GetField("sort_by_" + rule.ToString().ToLower(), BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gm);
        Assert.Equal(named, gm.what_was_the_rule_text.text);
        // A win stops scaled time, so only real-time waits run on the win screen.
        Assert.Equal(0f, Time.timeScale);
        Assert.NotEqual(rule, gm.mode);

        Game.Command("RestartButton");
        Assert.False(gm.win_screen.activeSelf);
        Game.Command("drop " + Match());
        Assert.Equal(1, gm.winning_streak);
    }

    [Fact]
    public void MainMenuWorksOnTheWinScreen()
    {
        WinRegularGame();
        Assert.True(Manager.win_screen.activeSelf);
        Game.Command("wait 1");
        // After a second of frames on the win screen, the music volume is expected at 0.7.
        Assert.Equal(0.7f, Manager.GetComponent<AudioSource>().volume);
        Game.Command("MainMenuButton");
        Assert.Equal(Game.main_menu, SceneName);
        Assert.False(Manager.win_screen.activeSelf);
    }

    [Fact]
    public void EndlessDropsSwitchTheRuleAndItsHintColours()
    {
        Game.Command("SecondVersionButton");
        GameManager gm = Manager;
        MODE rule = gm.mode;
        Game.Command("drop " + Match());
        // In the endless game a right drop changes the rule, and the following miss changes it
        // again.
        Assert.NotEqual(rule, gm.mode);
        rule = gm.mode;
        Game.Command("wait 0.3");
        Game.Command("drop " + Miss());
        Assert.NotEqual(rule, gm.mode);
        Game.Command("wait 0.3");
        // The miss leaves the streak of one right drop intact.
        Assert.Equal(1, gm.winning_streak);
        // The endless score text is the streak followed by the private endless_score text.
        Assert.Equal("1" + typeof(GameManager).GetField("endless_score", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gm), gm.score_text.text);
        DraggingScript drag = Player.GetComponent<DraggingScript>();
        (Color picked, Color not_picked) = gm.mode switch
        {
            MODE.SHAPE => (drag.picked_SHAPE, drag.not_picked_SHAPE),
            MODE.NUMBER => (drag.picked_NUMBER, drag.not_picked_NUMBER),
            _ => (drag.picked_COLOR, drag.not_picked_COLOR),
        };
        // The hint sprites take the picked and not-picked colours of whichever rule is current.
        Assert.Equal(picked, drag.picked_sprite.GetComponent<SpriteRenderer>().color);
        Assert.Equal(not_picked, drag.not_picked_sprite.GetComponent<SpriteRenderer>().color);
    }
}
