// A stand-in for the Unity engine (not Unity): objects, components and transforms, as far as the scripts and play use them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object {
    public string name = "";
    internal bool destroyed;

    // As in Unity, a destroyed object equals null and is false.
    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o != null;
    public override bool Equals(object o) => ReferenceEquals(this, o);
    public override int GetHashCode() => base.GetHashCode();

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object {
        // Only a GameObject can be copied here; a component passed in fails with a null reference,
        // while Unity clones the component's whole object.
        GameObject copy = (original as GameObject).Clone(parent);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        copy.Awake();
        return copy as T;
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object {
        GameObject copy = (original as GameObject).Clone(parent);
        copy.Awake();
        return copy as T;
    }

    // Done at the end of the frame.
    public static void Destroy(Object o) {
        // Destroying a component does nothing here; Unity removes that component.
        if (o is GameObject g && g) {
            Engine.doomed.Add(g);
        }
    }
}

public class GameObject : Object {
    public string tag = "Untagged";
    public Transform transform;
    internal List<Component> components = new List<Component>();

    public GameObject() {
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(System.Type type) {
        var component = (Component)System.Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        (component as MonoBehaviour)?.Call("Awake");
        return component;
    }

    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag).ToArray();

    // Field values are copied, references to prefabs kept; the children are cloned too.
    internal GameObject Clone(Transform parent) {
        var copy = new GameObject { name = name, tag = tag };
        copy.components = components.Select(c => c.CopyTo(copy)).ToList();
        copy.transform = copy.GetComponent<Transform>();
        copy.transform.children = new List<Transform>();
        copy.transform.parentTransform = null;
        copy.transform.Attach(parent);
        transform.children.ForEach(child => child.gameObject.Clone(copy.transform));
        return copy;
    }

    internal void Awake() {
        components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call("Awake"));
        transform.children.ToList().ForEach(child => child.gameObject.Awake());
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component CopyTo(GameObject owner) {
        var copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        return copy;
    }
}

// Children move with their parent.
public class Transform : Component {
    private Vector3 localPosition;
    internal Transform parentTransform;
    internal List<Transform> children = new List<Transform>();
    public Quaternion rotation;
    public Vector3 localScale = new Vector3(1f, 1f, 1f);

    public Vector3 position {
        // A child is only offset by its parent's position; Unity also applies the parent's
        // rotation and scale.
        get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
        set => localPosition = parentTransform is null ? value : value - parentTransform.position;
    }

    public Transform parent {
        get => parentTransform;
        set {
            Vector3 kept = position;
            Attach(value);
            position = kept;
        }
    }

    public Vector3 right => rotation * Vector3.right;
    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];

    /// <summary>
    /// Only the turn about y is kept; the x and z angles are ignored, unlike Unity.
    /// </summary>
    public void Rotate(float xAngle, float yAngle, float zAngle) => rotation.yaw += yAngle;

    public void Rotate(Vector3 axis, float angle) => rotation.yaw += axis.y * angle;

    internal void Attach(Transform newParent) {
        parentTransform?.children.Remove(this);
        parentTransform = newParent;
        newParent?.children.Add(this);
    }
}

public class MonoBehaviour : Component {
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine) {
        var coroutine = new Coroutine { owner = this, routine = routine };
        Engine.Resume(coroutine);
        return coroutine;
    }

    internal void Call(string message, params object[] arguments) => Engine.Method(GetType(), message)?.Invoke(this, arguments);
}

public class Coroutine {
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal int dueFrame;
}

public class WaitForSecondsRealtime {
    internal float seconds;

    public WaitForSecondsRealtime(float time) {
        seconds = time;
    }
}
