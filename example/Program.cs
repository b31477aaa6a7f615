// The host's part that the Unity editor and player would do: it makes the placeholder assets, prefabs and scenes
// that the game's scripts expect, then turns each command line into clicks and mouse drags and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Game
{
    /// <summary>
    /// Scene names in build order; Start registers them with SceneManager, and MakeAssets hands the
    /// same strings to the ButtonManager.
    /// </summary>
    public const string main_menu = "MainMenu", first_version = "FirstVersion", second_version = "SecondVersion";
    /// <summary>
    /// Each command that changes state runs four frames before printing, which is 0.2 seconds of
    /// engine time at 0.05 seconds a frame.
    /// </summary>
    const int frames_after_command = 4;

    /// <summary>
    /// Colours are set from these entries and printed back by Name, which only recognises exact
    /// matches, so a colour absent from this table prints as its raw components.
    /// </summary>
    static readonly Dictionary<string, Color> palette = new Dictionary<string, Color>
    {
        ["white"] = new Color(1, 1, 1, 1), ["grey"] = new Color(.5f, .5f, .5f, 1), ["green"] = new Color(0, 1, 0, 1),
        ["red"] = new Color(1, 0, 0, 1), ["blue"] = new Color(0, 0, 1, 1), ["light blue"] = new Color(.6f, .6f, 1, 1),
        ["orange"] = new Color(1, .5f, 0, 1), ["light orange"] = new Color(1, .8f, .6f, 1),
        ["purple"] = new Color(.5f, 0, .5f, 1), ["light purple"] = new Color(.8f, .6f, .8f, 1), ["black"] = new Color(0, 0, 0, 1),
    };
    /// <summary>
    /// dropped_on is the table card of the previous drop, so that the next drop can first send
    /// OnCollisionExit for it; table is rebuilt each time a game scene loads.
    /// </summary>
    static GameObject manager_prefab, dropped_on;
    static GameObject[] card_prefabs, table;
    static Sprite[] shapes;

    /// <summary>
    /// Input that ends reads as "quit", and Application.Quit resets the active scene to default,
    /// whose null name ends the loop.
    /// </summary>
    static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        do
            Console.WriteLine(Command(Console.ReadLine() ?? "quit"));
        while (SceneManager.GetActiveScene().name != null);
    }

    /// <summary>
    /// Assets must exist before any scene builds, because MainMenu and Table hand out
    /// manager_prefab and card_prefabs, and the scene list must be set before LoadScene looks the
    /// name up; the tests call this too, once per game.
    /// </summary>
    public static void Start()
    {
        MakeAssets();
        SceneManager.scenes = new (string, Action)[] { (main_menu, MainMenu), (first_version, Table), (second_version, Table) };
        SceneManager.LoadScene(main_menu);
        Frames(frames_after_command);
    }

    /// <summary>
    /// An object belongs to the scene active when it is made, or to its parent's scene, so objects
    /// made before the first load have a null scene name and are skipped by tag searches and the
    /// frame loop, just as assets are.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.parent = parent?.transform;
        return o;
    }

    static void MakeAssets()
    {
        // One blank sprite per SHAPE name, in enum order, so a card's shape_num indexes its
        // sprite.
        shapes = Enum.GetNames(typeof(CardScript.SHAPE)).Select(n => new Sprite { name = n }).ToArray();
        card_prefabs = new GameObject[4];
        // Prefab n - 1 gets n "shape" children, each with a SpriteRenderer; for example
        // card_prefabs[2] is "3 shape card" with three of them.
        for (int n = 1; n <= 4; n++)
        {
            card_prefabs[n - 1] = Make(n + " shape card");
            for (int i = 0; i < n; i++)
                Make("shape", card_prefabs[n - 1]).AddComponent<SpriteRenderer>();
        }

        // The tag is what Manager() searches for, but it only finds copies placed in a loaded
        // scene, never this prefab.
        manager_prefab = Make("GameManager", null, "GameManager");
        GameManager gm = manager_prefab.AddComponent<GameManager>();
        ButtonManager buttons = manager_prefab.AddComponent<ButtonManager>();
        (buttons.main_menu_name, buttons.first_version_name, buttons.second_version_name) = (main_menu, first_version, second_version);
        SoundManager sound = manager_prefab.AddComponent<SoundManager>();
        // The manager's own AudioSource is the one Screen reports as the music volume; the three
        // named children are the sound effects it lists as playing.
        manager_prefab.AddComponent<AudioSource>();
        sound.win_SFX = Make("win sound", manager_prefab).AddComponent<AudioSource>();
        sound.fail_SFX = Make("fail sound", manager_prefab).AddComponent<AudioSource>();
        sound.button_click_SFX = Make("click sound", manager_prefab).AddComponent<AudioSource>();
        gm.win_screen = Make("win screen", manager_prefab);
        gm.lose_screen = Make("lose screen", manager_prefab);
        gm.score_text = Make("score", manager_prefab).AddComponent<TMP_Text>();
        gm.what_was_the_rule_text = Make("rule", manager_prefab).AddComponent<TMP_Text>();
        (gm.basic_bg_color, gm.right_bg_color, gm.wrong_bg_color) = (palette["grey"], palette["green"], palette["red"]);
    }

    /// <summary>
    /// The menu has no tagged camera and no cards, so Screen prints only the header, score and
    /// sounds here.
    /// </summary>
    static void MainMenu()
    {
        Make("camera");
        Make("spawner").AddComponent<GameManagerSpawningScricpt>().game_manager = manager_prefab;
    }

    /// <summary>
    /// Both game scenes are built by this method; they differ only in which ButtonManager method
    /// loaded them.
    /// </summary>
    static void Table()
    {
        // The MainCamera tag and Camera component let Camera.main find it, and ScreenPointToRay
        // starts its ray at this camera's z of -10, pointing along +z.
        Make("camera", null, "MainCamera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        Make("spawner").AddComponent<GameManagerSpawningScricpt>().game_manager = manager_prefab;
        // The tag lets Screen and the tests find the background and read its colour.
        Make("background", null, "background").AddComponent<SpriteRenderer>().color = palette["grey"];

        GameObject player = Make("player card", null, "Player");
        player.transform.position = new Vector3(0, -3, 0);
        CardScript card = player.AddComponent<CardScript>();
        (card.one_shape_card, card.two_shape_card, card.three_shape_card, card.four_shape_card) =
            (card_prefabs[0], card_prefabs[1], card_prefabs[2], card_prefabs[3]);
        card.shapes = shapes;
        // Yellow, red, green and pink, with the zero alpha that an inspector colour may have.
        card.colors = new[] { new Color(1, 1, 0, 0), new Color(1, 0, 0, 0), new Color(0, 1, 0, 0), new Color(1, .4f, .7f, 0) };
        DraggingScript drag = player.AddComponent<DraggingScript>();
        (drag.picked_sprite, drag.not_picked_sprite) = (Make("picked", player), Make("not picked", player));
        drag.picked_sprite.AddComponent<SpriteRenderer>();
        drag.not_picked_sprite.AddComponent<SpriteRenderer>();
        // Only the not-picked sprite starts visible.
        drag.picked_sprite.SetActive(false);
        (drag.basic_color, drag.troll) = (palette["white"], palette["black"]);
        (drag.picked_NUMBER, drag.not_picked_NUMBER) = (palette["blue"], palette["light blue"]);
        (drag.picked_SHAPE, drag.not_picked_SHAPE) = (palette["orange"], palette["light orange"]);
        (drag.picked_COLOR, drag.not_picked_COLOR) = (palette["purple"], palette["light purple"]);
        // Rigidbody.MovePosition here just sets the transform's position.
        player.AddComponent<Rigidbody>();

        // Table card i has i + 1 shapes, shape i and colour i, at x = 3i - 4.5 (-4.5, -1.5, 1.5,
        // 4.5), so under any rule a value v matches card v + 1.
        table = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            table[i] = Make("table card " + (i + 1));
            table[i].transform.position = new Vector3(3 * i - 4.5f, 2, 0);
            CardScript t = table[i].AddComponent<CardScript>();
            (t.number_of_shapes, t.shape_num, t.color_num) = (i + 1, i, i);
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    /// <summary>
    /// Null when no active object tagged GameManager is in a loaded scene; when several are, the
    /// first in creation order wins.
    /// </summary>
    public static GameManager Manager() => GameObject.FindGameObjectsWithTag("GameManager").FirstOrDefault()?.GetComponent<GameManager>();

    public static string Command(string line)
    {
        // The line splits into at most two parts, verb and the rest, so "LoadSceneButton
        // FirstVersion" gives one string argument and no command can pass more than one.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";
        if (verb == "quit")
        {
            Application.Quit();
            return "The game is closed.";
        }
        if (verb == "wait")
        {
            // Seconds become whole frames rounded up, so "wait 1" runs 20 frames; this branch
            // returns without the usual four extra frames.
            if (words.Length < 2 || !float.TryParse(words[1], out float seconds) || seconds < 0)
                return "wait takes a number of seconds";
            Frames((int)Math.Ceiling(seconds / Engine.frame_time));
            return Screen();
        }
        if (verb == "drop")
        {
            GameObject player = GameObject.FindGameObjectsWithTag("Player").FirstOrDefault();
            if (words.Length < 2 || !int.TryParse(words[1], out int n) || n < 1 || n > 4)
                return "drop takes a table card from 1 to 4";
            if (player == null)
                return "there is no card to drop here";
            // A scripted drag: press, leave the previous target, move the mouse onto the chosen
            // card, run one frame so the held card can follow, then touch the card and release.
            player.SendMessage("OnMouseDown");
            if (dropped_on != null)
                player.SendMessage("OnCollisionExit", new Collision { gameObject = dropped_on });
            dropped_on = table[n - 1];
            // A world position serves as the mouse position because ScreenPointToRay maps a screen
            // point to the world point directly in front of the camera.
            Input.mousePosition = dropped_on.transform.position;
            Engine.Frame();
            player.SendMessage("OnCollisionEnter", new Collision { gameObject = dropped_on });
            player.SendMessage("OnMouseUp");
        }
        else
        {
            // A button's click: a public method of the persistent manager's components, with its text argument if given.
            GameManager gm = Manager();
            // Searches the GameManager, ButtonManager and SoundManager, in that order, for a
            // public instance method declared on that class itself whose parameters are all
            // strings and number the words after the verb; the first such match is the button.
            var button = new MonoBehaviour[] { gm, gm.GetComponent<ButtonManager>(), gm.GetComponent<SoundManager>() }
                .Select(b => (b, m: b.GetType().GetMethod(verb, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)))
                .FirstOrDefault(x => x.m != null && x.m.GetParameters().Length == words.Length - 1
                    && x.m.GetParameters().All(p => p.ParameterType == typeof(string)));
            if (button.m == null)
                return "unknown command: " + line.Trim();
            button.m.Invoke(button.b, words.Skip(1).ToArray());
        }
        // The four frames let started coroutines and scene changes run before the screen is
        // printed.
        Frames(frames_after_command);
        return Screen();
    }

    /// <summary>
    /// For example (0, 1, 0, 1) prints "green"; a colour not in the palette prints as the Color
    /// record's own text.
    /// </summary>
    static string Name(Color c) => palette.FirstOrDefault(p => p.Value == c).Key ?? c.ToString();

    /// <summary>
    /// Prints count, shape name and colour name, for example "3 &lt;shape&gt; &lt;colour&gt;" from
    /// the CardScript enums.
    /// </summary>
    static string Describe(CardScript c) => $"{c.number_of_shapes} {(CardScript.SHAPE)c.shape_num} {(CardScript.COLOR)c.color_num}";

    public static string Screen()
    {
        var s = new StringBuilder("== " + SceneManager.GetActiveScene().name + "\n");
        GameManager gm = Manager();
        if (gm == null)
            return s.ToString();
        s.AppendLine("score: " + gm.score_text.text);
        // If both screens are active, the win screen is named.
        if (gm.win_screen.activeSelf || gm.lose_screen.activeSelf)
            s.AppendLine((gm.win_screen.activeSelf ? "WIN SCREEN" : "LOSE SCREEN") + " - rule: " + gm.what_was_the_rule_text.text);
        GameObject background = GameObject.FindGameObjectsWithTag("background").FirstOrDefault();
        GameObject player = GameObject.FindGameObjectsWithTag("Player").FirstOrDefault();
        if (background != null)
            s.AppendLine("background: " + Name(background.GetComponent<SpriteRenderer>().color));
        if (player != null)
        {
            DraggingScript drag = player.GetComponent<DraggingScript>();
            s.AppendLine($"your card: {Describe(player.GetComponent<CardScript>())}" +
                $" (hint {Name(drag.not_picked_sprite.GetComponent<SpriteRenderer>().color)}, held {Name(drag.picked_sprite.GetComponent<SpriteRenderer>().color)})");
            // Lists the table built with the current scene, numbered 1 to 4 as the drop command
            // takes them.
            s.AppendLine("table: " + string.Join(" | ", table.Select((t, i) => $"{i + 1}: {Describe(t.GetComponent<CardScript>())}")));
        }
        SoundManager sound = gm.GetComponent<SoundManager>();
        // A sound counts as playing for half a second of real time after Play, so it still shows
        // after the four frames of a command.
        var playing = new[] { sound.win_SFX, sound.fail_SFX, sound.button_click_SFX }.Where(a => a.isPlaying).Select(a => a.gameObject.name);
        // The volume prints with at most two decimals, for example 0.7, and "nothing" stands in
        // when no effect is playing.
        s.Append($"music volume {gm.GetComponent<AudioSource>().volume:0.##}; playing: {string.Join(", ", playing.DefaultIfEmpty("nothing"))}");
        return s.ToString();
    }
}
