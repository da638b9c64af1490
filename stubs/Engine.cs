// A plain stand-in for the Unity engine: objects and the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    // A destroyed object compares equal to null, as in the engine.
    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => (GameObject)Clone(original, original, position, rotation);

    public static T Instantiate<T>(T original, Transform parent) where T : Component
    {
        var clone = (T)Clone(original, original.gameObject, parent.position + original.transform.position, original.transform.rotation);
        clone.transform.SetParent(parent);
        return clone;
    }

    public static T[] FindObjectsOfType<T>() => PlayerLoop.Active().SelectMany(obj => obj.components.Prepend<Object>(obj)).OfType<T>().ToArray();
    /// <summary>
    /// Takes whole objects only, because of the cast. Unity can also destroy a single component.
    /// </summary>
    public static void Destroy(Object obj, float t = 0f) => PlayerLoop.destroys.Add(((GameObject)obj, Time.time + t));

    static Object Clone(Object original, GameObject root, Vector3 position, Quaternion rotation)
    {
        Dictionary<Object, Object> map = [];
        Copy(root, map);
        object Remap(object value) => value is Object o && map.TryGetValue(o, out var copy) ? copy : value;
        // References into the prefab point at the copy's own parts; lists and arrays are new ones.
        foreach (var copy in map.Values)
        {
            for (var type = copy.GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(PlayerLoop.Members | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(copy);
                    if (value is IList list)
                    {
                        value = list = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(value.GetType(), value);
                        for (var i = 0; i < list.Count; i++)
                        {
                            list[i] = Remap(list[i]);
                        }
                    }
                    field.SetValue(copy, Remap(value));
                }
            }
        }
        var clone = (GameObject)map[root];
        clone.name += "(Clone)";
        clone.transform.parent = null;
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        PlayerLoop.Add(map.Values.OfType<GameObject>().ToList());
        return map[original];
    }

    static void Copy(GameObject original, Dictionary<Object, Object> map)
    {
        map[original] = (Object)original.MemberwiseClone();
        original.components.ForEach(component => map[component] = (Object)component.MemberwiseClone());
        original.transform.children.ForEach(child => Copy(child.gameObject, map));
    }
}

public class GameObject : Object
{
    public string name;
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf = true;
    internal List<Component> components = [];

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        PlayerLoop.scene.Add(this);
    }

    public Transform transform { get; private set; }
    public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    /// <summary>
    /// Only sets the flag here, whereas Unity also sends OnEnable or OnDisable.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public enum Space
{
    World,
    Self
}

// Children move with their parent; each keeps its own rotation.
public class Transform : Component
{
    internal List<Transform> children = [];
    Vector3 localPosition;
    public Quaternion rotation = Quaternion.identity;
    public Transform parent { get; internal set; }

    public Vector3 position
    {
        get => parent is null ? localPosition : parent.position + localPosition;
        set => localPosition = parent is null ? value : value - parent.position;
    }

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public void LookAt(Transform target) => LookAt(target.position);
    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    public void Translate(Vector3 translation, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? translation : rotation * translation;

    public Transform Find(string path) => path.Split('/').Aggregate(this, (found, name) => found?.children.Find(child => child.gameObject.name == name));

    /// <summary>
    /// The old parent keeps this transform in its child list, whereas Unity moves it to the new
    /// parent.
    /// </summary>
    public void SetParent(Transform newParent)
    {
        var oldPosition = position;
        parent = newParent;
        newParent.children.Add(this);
        position = oldPosition;
    }
}

public class MonoBehaviour : Component
{
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine { routine = routine, owner = this };
        PlayerLoop.coroutines.Add(coroutine);
        PlayerLoop.Step(coroutine);
        return coroutine;
    }

    public void StopCoroutine(Coroutine routine) => PlayerLoop.coroutines.Remove(routine);
}

public class Coroutine
{
    internal IEnumerator routine;
    internal MonoBehaviour owner;
    internal float wait;
}

public class WaitForSeconds(float seconds)
{
    internal float seconds = seconds;
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    internal static float time;
}

public static class Application
{
    public static bool quitRequested;
    /// <summary>
    /// Only sets the flag the host checks, whereas Unity closes the player.
    /// </summary>
    public static void Quit() => quitRequested = true;
}

// Runs the scene's scripts one frame at a time, in the engine's order.
public static class PlayerLoop
{
    internal static List<GameObject> scene = [];
    internal static List<(GameObject obj, float time)> destroys = [];
    internal static List<Coroutine> coroutines = [];
    static HashSet<(Collider, Collider)> touching = [];
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static Collider hovered;

    public static void RunFrame(float deltaTime)
    {
        var running = coroutines.ToList();
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        foreach (var script in Scripts(scene).Where(script => !script.started))
        {
            script.started = true;
            Send(script, "Start");
        }
        foreach (var script in Scripts(scene).Where(script => script.started))
        {
            Send(script, "Update");
        }
        // Those started in this frame go on in the next.
        foreach (var coroutine in running.Where(coroutine => coroutines.Contains(coroutine) && coroutine.owner != null))
        {
            if ((coroutine.wait -= deltaTime) < 1e-4f)
            {
                Step(coroutine);
            }
        }
        var colliders = Active().Select(obj => obj.GetComponent<Collider>()).Where(collider => collider != null).ToList();
        // A pair touches when at least one of the two is a trigger and their centres are closer
        // than the sum of the radii. No Rigidbody is needed, unlike Unity, which requires one on
        // either object.
        var now = colliders.SelectMany((a, i) => colliders.Skip(i + 1).Where(b => (a.isTrigger || b.isTrigger)
            && (a.transform.position - b.transform.position).magnitude < a.radius + b.radius).Select(b => (a, b))).ToHashSet();
        foreach (var (a, b) in now.Except(touching))
        {
            Send(a.gameObject, "OnTriggerEnter", b);
            Send(b.gameObject, "OnTriggerEnter", a);
        }
        // A destroyed object sends no OnTriggerExit.
        foreach (var (a, b) in touching.Except(now).Where(pair => pair.Item1 != null && pair.Item2 != null))
        {
            Send(a.gameObject, "OnTriggerExit", b);
            Send(b.gameObject, "OnTriggerExit", a);
        }
        touching = now;
        var under = Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit, float.MaxValue, ~0) ? hit.collider : null;
        if (under != hovered)
        {
            Send(hovered?.gameObject, "OnMouseExit");
            Send(under?.gameObject, "OnMouseEnter");
            hovered = under;
        }
        foreach (var due in destroys.Where(due => due.time < Time.time + 1e-4f).ToList())
        {
            destroys.Remove(due);
            Kill(due.obj);
        }
        Input.mouseDown = false;
    }

    internal static void Step(Coroutine coroutine)
    {
        if (!coroutine.routine.MoveNext())
        {
            coroutines.Remove(coroutine);
        }
        coroutine.wait = coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0f;
    }

    // Puts objects in the scene and wakes their scripts.
    internal static void Add(List<GameObject> objects)
    {
        scene.AddRange(objects.Except(scene));
        Scripts(objects).ForEach(script => Send(script, "Awake"));
    }

    internal static void Load(Action build)
    {
        scene.ToList().ForEach(Kill);
        destroys.Clear();
        coroutines.Clear();
        touching.Clear();
        hovered = null;
        build();
        Add(scene.ToList());
    }

    internal static List<GameObject> Active() => scene.Where(obj => obj.activeInHierarchy).ToList();
    static List<MonoBehaviour> Scripts(List<GameObject> objects) => objects.Where(obj => obj.activeInHierarchy).SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToList();

    static void Send(GameObject obj, string message, params object[] args)
    {
        foreach (var script in obj?.components.OfType<MonoBehaviour>().ToList() ?? [])
        {
            Send(script, message, args);
        }
    }

    // Messages are found by name, private ones too.
    static void Send(MonoBehaviour script, string message, params object[] args)
    {
        script.GetType().GetMethod(message, Members)?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    /// <summary>
    /// Sends no OnDestroy, which Unity does.
    /// </summary>
    static void Kill(GameObject obj)
    {
        obj.destroyed = true;
        obj.components.ForEach(component => component.destroyed = true);
        obj.transform.children.ForEach(child => Kill(child.gameObject));
        scene.Remove(obj);
    }
}
