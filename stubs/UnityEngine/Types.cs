// Stand-in for the Unity engine and TextMeshPro, not the engine itself: values, components and assets that the
// game's scripts use, each with only the members they call.
using System;
using System.Linq;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    public struct Quaternion { }

    public record struct Ray(Vector3 origin, Vector3 direction)
    {
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public record struct Color(float r, float g, float b, float a);

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void Break() { }
    }

    public class SerializeField : Attribute { }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();

        // A plain mapping: a screen point is the world point straight in front of the camera.
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, pos.y, transform.position.z), new Vector3(0, 0, 1));
    }

    public class Rigidbody : Component
    {
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    // A blank placeholder.
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class AudioSource : Component
    {
        // The placeholder clip plays for half a second of real time.
        const float clip_length = 0.5f;
        float ends;
        public float volume = 1f;
        public void Play() => ends = Time.realtimeSinceStartup + clip_length;
        public bool isPlaying => Time.realtimeSinceStartup < ends;
    }
}

// Only so that the scripts' `using UnityEngine.UI;` resolves.
namespace UnityEngine.UI
{
    class Graphic { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }
}
