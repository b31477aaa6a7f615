/*
 * Shared setup for the game tests: each test constructs the game from scratch as the program does,
 * drives it with the same text commands and frames, then quits so that the static engine state,
 * the time scale included, is reset before the next test. Derived test classes read the live
 * manager, the player card and the scene name through the helpers below.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the program does and closes it at the end.
public class GameTest : IDisposable
{
    public GameTest()
    {
        // A test that mutes leaves the saved state muted; every test starts unmuted.
        PlayerPrefs.SetInt("is_muted", 0);
        Game.Start();
    }

    /// <summary>
    /// Quitting destroys every object and restores a time scale of 1, which a won game leaves at 0.
    /// </summary>
    public void Dispose() => Application.Quit();

    protected static GameManager Manager => Game.Manager();
    /// <summary>
    /// Single fails when there is no player card, or more than one, so a test also catches a stale
    /// card left behind.
    /// </summary>
    protected static GameObject Player => GameObject.FindGameObjectsWithTag("Player").Single();
    protected static string SceneName => SceneManager.GetActiveScene().name;
}

public class StartAndButtonTests : GameTest
{
    [Fact]
    public void MenuSpawnsOnePersistentManagerWithScreensHiddenAndARulePicked()
    {
        GameManager gm = Manager;
        Assert.Equal(Game.main_menu, SceneName);
        // -1 is the build index DontDestroyOnLoad gives, so the manager outlives scene loads.
        Assert.Equal(-1, gm.gameObject.scene.buildIndex);
        Assert.False(gm.win_screen.activeSelf);
        Assert.False(gm.lose_screen.activeSelf);
        Assert.True(Enum.IsDefined(gm.mode));

        Game.Command("FirstVersionButton");
        Game.Command("MainMenuButton");
        // The same instance after a round trip, and Single shows no second manager was spawned.
        Assert.Same(gm, GameObject.FindGameObjectsWithTag("GameManager").Single().GetComponent<GameManager>());
    }

    [Fact]
    public void PlayerCardIsDealtWithTheDrawnShapesAndColour()
    {
        Game.Command("FirstVersionButton");
        CardScript card = Player.GetComponent<CardScript>();
        // The dealt card is the one child named like a prefab, apart from the picked and
        // not-picked sprites.
        Transform dealt = Assert.Single(Player.transform.Cast<Transform>(), t => t.gameObject.name.EndsWith("shape card"));
        Assert.Equal(card.number_of_shapes, dealt.Cast<Transform>().Count());
        foreach (Transform shape in dealt)
        {
            SpriteRenderer sr = shape.gameObject.GetComponent<SpriteRenderer>();
            Assert.Same(card.shapes[card.shape_num], sr.sprite);
            Assert.Equal(card.colors[card.color_num], sr.color);
            // Alpha must be 1 even though the colours supplied in Table have alpha 0.
            Assert.Equal(1f, sr.color.a);
        }
    }

    [Fact]
    public void MenuAndGameButtons()
    {
        Game.Command("FirstVersionButton");
        Assert.Equal(Game.first_version, SceneName);
        Assert.False(Manager.endless_version);

        Game.Command("SecondVersionButton");
        Assert.Equal(Game.second_version, SceneName);
        Assert.True(Manager.endless_version);

        Manager.winning_streak = 2;
        GameManager.MODE rule = Manager.mode;
        GameObject player = Player;
        Game.Command("RestartButton");
        Assert.Equal(0, Manager.winning_streak);
        Assert.NotEqual(rule, Manager.mode);
        // Restart resets the streak, draws a different rule and rebuilds the player card.
        Assert.NotSame(player, Player);

        Manager.GetComponent<ButtonManager>().MainMenuButton();
        // Called directly, without frames, the scene has not changed yet; three frames later it
        // has.
        Assert.Equal(Game.second_version, SceneName);
        Game.Frames(3);
        Assert.Equal(Game.main_menu, SceneName);

        Game.Command("LoadSceneButton FirstVersion");
        Assert.Equal(Game.first_version, SceneName);
    }
}
