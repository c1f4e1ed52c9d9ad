// A stand-in for the Unity engine (not Unity): the frame loop and a small physics of boxes, driven by play and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine {
    internal static List<GameObject> objects = new List<GameObject>(), doomed = new List<GameObject>();
    private static List<Coroutine> coroutines = new List<Coroutine>();
    private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
    private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    private static int frame;

    // The scene that was loaded, or "quit"; null while the game runs.
    public static string ended;

    // A new scene: all that the last one left is destroyed.
    public static void NewScene() {
        // With false, nothing a new scene clears gets OnDestroy, unlike Unity, which calls it when
        // a scene unloads.
        objects.ToList().ForEach(g => Kill(g, false));
        coroutines.Clear();
        touching.Clear();
        ended = null;
        Input.Hold();
    }

    // One frame of Time.deltaTime.
    public static void Frame() {
        frame++;
        List<MonoBehaviour> live = objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        foreach (MonoBehaviour behaviour in live.Where(b => !b.started)) {
            behaviour.started = true;
            behaviour.Call("Start");
        }
        // FixedUpdate runs exactly once a frame here, just before the physics step; Unity runs it
        // on its own fixed timestep, zero or more times a frame.
        live.ForEach(b => b.Call("FixedUpdate"));
        Physics();
        live.ForEach(b => b.Call("Update"));
        foreach (Coroutine coroutine in coroutines.ToList().Where(c => c.owner.destroyed || c.dueFrame <= frame)) {
            coroutines.Remove(coroutine);
            if (!coroutine.owner.destroyed) {
                Resume(coroutine);
            }
        }
        doomed.ToList().ForEach(g => Kill(g, true));
        doomed.Clear();
        Input.Next();
    }

    internal static void Resume(Coroutine coroutine) {
        if (coroutine.routine.MoveNext()) {
            float seconds = (coroutine.routine.Current as WaitForSecondsRealtime)?.seconds ?? 0f;
            // A WaitForSecondsRealtime waits its seconds rounded to 0.02 s frames, so 5 s gives
            // 250; any other yielded value resumes on the next frame. Unity times realtime waits
            // by the real clock.
            coroutine.dueFrame = frame + Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            coroutines.Add(coroutine);
        }
    }

    internal static MethodInfo Method(Type type, string name) {
        if (!methods.TryGetValue((type, name), out MethodInfo method)) {
            methods[(type, name)] = method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        return method;
    }

    private static void Kill(GameObject g, bool notify) {
        if (g.destroyed) {
            return;
        }
        g.transform.children.ToList().ForEach(child => Kill(child.gameObject, notify));
        if (notify) {
            g.components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call("OnDestroy"));
        }
        g.destroyed = true;
        g.components.ForEach(c => c.destroyed = true);
        objects.Remove(g);
        g.transform.Attach(null);
    }

    // Velocities move the bodies; a solid body that moves into a solid collider goes back;
    // where a trigger starts to overlap, OnTriggerEnter is called on both sides.
    private static void Physics() {
        List<Collider> colliders = objects.SelectMany(g => g.components.OfType<Collider>()).ToList();
        var now = new HashSet<(Collider, Collider)>();
        foreach (Collider body in colliders.Where(c => c.GetComponent<Rigidbody>() != null)) {
            Rigidbody rigidbody = body.GetComponent<Rigidbody>();
            Vector3 last = rigidbody.lastPosition ?? body.transform.position;
            body.transform.position += rigidbody.velocity * Time.deltaTime;
            if (!body.isTrigger && colliders.Any(c => !c.isTrigger && Overlap(body, body.transform.position, c) && !Overlap(body, last, c))) {
                body.transform.position = last;
            }
            rigidbody.lastPosition = body.transform.position;
            foreach (Collider other in colliders.Where(c => !now.Contains((c, body)) && Overlap(body, body.transform.position, c))) {
                now.Add((body, other));
                if ((body.isTrigger || other.isTrigger) && !touching.Contains((body, other)) && !touching.Contains((other, body))) {
                    Enter(body, other);
                    Enter(other, body);
                }
            }
        }
        touching = now;
    }

    private static void Enter(Collider side, Collider other) {
        side.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call("OnTriggerEnter", other));
    }

    // A collider is a box of its object's localScale, turned with it.
    private static bool Overlap(Collider a, Vector3 aPosition, Collider b) {
        Vector3 aHalf = Half(a), bHalf = Half(b), distance = aPosition - b.transform.position;
        return a != b && Math.Abs(distance.x) < aHalf.x + bHalf.x - 1e-3f
            && Math.Abs(distance.y) < aHalf.y + bHalf.y - 1e-3f && Math.Abs(distance.z) < aHalf.z + bHalf.z - 1e-3f;
    }

    private static Vector3 Half(Collider collider) {
        Vector3 scale = collider.transform.localScale;
        double turn = collider.transform.rotation.yaw * Math.PI / 180;
        float cos = (float)Math.Abs(Math.Cos(turn)), sin = (float)Math.Abs(Math.Sin(turn));
        return new Vector3(cos * scale.x + sin * scale.z, scale.y, sin * scale.x + cos * scale.z) * 0.5f;
    }
}
