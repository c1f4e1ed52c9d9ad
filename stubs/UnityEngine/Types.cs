// A stand-in for the Unity engine (not Unity): values, input, time, resources and the plain components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 forward => new Vector3(0f, 0f, 1f);
    public static Vector3 right => new Vector3(1f, 0f, 0f);
    public static Vector3 up => new Vector3(0f, 1f, 0f);
    public static Vector3 left => new Vector3(-1f, 0f, 0f);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

// Only the turn about the vertical axis, in degrees: the scripts make no other.
public struct Quaternion {
    public float yaw;

    public static Quaternion identity => new Quaternion();

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
        // Only the heading is kept and upwards is ignored; Unity uses upwards to set the roll.
        return new Quaternion { yaw = (float)(Math.Atan2(forward.x, forward.z) * 180 / Math.PI) };
    }

    // As in Unity, +90 degrees takes forward (+z) to right (+x).
    public static Vector3 operator *(Quaternion rotation, Vector3 point) {
        double turn = rotation.yaw * Math.PI / 180, cos = Math.Cos(turn), sin = Math.Sin(turn);
        return new Vector3((float)(point.x * cos + point.z * sin), point.y, (float)(point.z * cos - point.x * sin));
    }
}

public static class Random {
    private static System.Random random = new System.Random();

    public static void InitState(int seed) => random = new System.Random(seed);

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public enum KeyCode { Escape }

// Keys by Unity's names, held by play and the tests; a key is down in the first frame it is held.
public static class Input {
    private static HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>();

    public static void Hold(params string[] keys) {
        pressed = keys.Except(held).ToHashSet();
        held = keys.ToHashSet();
    }

    internal static void Next() => pressed.Clear();

    public static bool GetKey(string name) => held.Contains(name);

    public static bool GetKeyDown(string name) => pressed.Contains(name);

    public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString().ToLowerInvariant());
}

public static class Time {
    /// <summary>
    /// A fixed 0.02 s each frame, so 50 frames make a second; Unity's varies from frame to frame.
    /// </summary>
    public static float deltaTime => 0.02f;
}

public static class Application {
    public static void Quit() {
        Console.WriteLine("[quit]");
        Engine.ended = "quit";
    }
}

// Prefabs that play hands in, and text files from Resources/ beside the program.
public static class Resources {
    private static Dictionary<string, Object> assets = new Dictionary<string, Object>();

    public static GameObject Add(string path, GameObject prefab) {
        Engine.objects.Remove(prefab);
        assets[path] = prefab;
        return prefab;
    }

    public static Object Load(string path) => assets.GetValueOrDefault(path);

    public static T Load<T>(string path) where T : Object {
        if (typeof(T) == typeof(TextAsset)) {
            // Reads the file anew on each call and throws if it is missing, where Unity's
            // Resources.Load returns null.
            return new TextAsset { text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")) } as T;
        }
        return Load(path) as T;
    }
}

public class TextAsset : Object {
    public string text;
}

public class Material : Object {
}

public class Renderer : Component {
    public Material material;
}

public class Collider : Component {
    public bool isTrigger;
}

public class Rigidbody : Component {
    public Vector3 velocity;
    internal Vector3? lastPosition;

    public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;
}
