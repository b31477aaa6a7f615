// Stand-in for the Unity engine, not the engine itself: scenes, time, the application and saved preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name, int buildIndex);

    public static class SceneManager
    {
        // Set by the host: the scenes in build order, each with the code that builds its objects.
        public static (string name, Action build)[] scenes;
        internal static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            int index = Array.FindIndex(scenes, s => s.name == sceneName);
            if (index < 0)
            {
                Debug.Log("Scene '" + sceneName + "' is not in the build");
                return;
            }
            foreach (GameObject o in GameObject.all.ToArray())
                if (o.transform.parent == null && o.scene.name != null && o.scene == active)
                    Object.Destroy(o);
            active = new Scene(sceneName, index);
            scenes[index].build();
            Object.Awake(GameObject.all.Where(o => o.scene == active));
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    public static class Time
    {
        public static float timeScale = 1f;
        public static float realtimeSinceStartup { get; internal set; }
        internal static float time;
    }

    // Counts scaled time, so a time scale of 0 holds it.
    public class WaitForSeconds
    {
        readonly float until;
        readonly bool real;
        public WaitForSeconds(float seconds) : this(seconds, false) { }
        internal WaitForSeconds(float seconds, bool real) => (this.real, until) = (real, Now(real) + seconds);
        static float Now(bool real) => real ? Time.realtimeSinceStartup : Time.time;
        internal bool Done => Now(real) >= until;
    }

    // Counts real time, which a time scale of 0 does not hold.
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time, true) { }
    }

    public static class Application
    {
        public static void Quit()
        {
            foreach (GameObject o in GameObject.all.Where(o => o.scene.name != null).ToArray())
                o.SendMessage("OnApplicationQuit");
            // The application ends: its objects and scene are gone, so a next start begins afresh.
            foreach (GameObject o in GameObject.all.ToArray())
                Object.Destroy(o);
            SceneManager.active = default;
            Time.timeScale = 1f;
        }
    }

    // Kept in a file outside the game's folder, so that values survive a restart.
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(Path.GetTempPath(), "cardsort-playerprefs.txt");

        static Dictionary<string, int> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Read().GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Read();
            values[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }
}
