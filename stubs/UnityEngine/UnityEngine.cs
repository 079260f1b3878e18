// A plain stand-in for the Unity engine: only what the six scripts in src/ call, and the frame loop
// that the example drives. Colliders are spheres; there is no gravity and no ground.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Every collider here is a sphere of this radius; in Unity the Collider class has no radius, which
/// belongs to SphereCollider and CapsuleCollider.
/// </summary>
public class SerializeField : Attribute { }
public enum ForceMode { Force, Impulse }
public class WaitForSeconds(float seconds) { public float seconds = seconds; }
/// <summary>
/// This is fixed at 0.02 here, while Unity's deltaTime outside FixedUpdate is the measured length
/// of the last frame.
/// </summary>
public static class Time { public const float deltaTime = 0.02f; }
public static class Debug { public static void Log(object message) => Console.WriteLine(message); }
public static class Random { public static float Range(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min); }

// Keys held in this frame: an axis or "-" and an axis, a button, or "Mouse" and a button number.
public static class Input
{
    public static HashSet<string> keys = new(), last = new();
    /// <summary>
    /// The axis jumps straight to -1, 0 or 1 here, unlike Unity, where a keyboard axis ramps toward
    /// its value by its sensitivity and gravity settings.
    /// </summary>
    public static float GetAxis(string axis) => (keys.Contains(axis) ? 1 : 0) - (keys.Contains("-" + axis) ? 1 : 0);
    public static bool GetButtonDown(string button) => keys.Contains(button) && !last.Contains(button);
    public static bool GetMouseButtonDown(int button) => GetButtonDown("Mouse" + button);
}

// The engine's maths on System.Numerics: Y up, Z forward, angles in degrees.
public static class Maths
{
    internal const float Degree = MathF.PI / 180;
    extension(Vector3)
    {
        public static Vector3 up => Vector3.UnitY;
        public static float Angle(Vector3 from, Vector3 to) => MathF.Acos(Math.Clamp(Vector3.Dot(Vector3.Normalize(from), Vector3.Normalize(to)), -1, 1)) / Degree;
    }
    extension(Vector3 vector) { public float sqrMagnitude => vector.LengthSquared(); }
    extension(Quaternion)
    {
        public static Quaternion LookRotation(Vector3 forward) => Quaternion.CreateFromYawPitchRoll(
            MathF.Atan2(forward.X, forward.Z), MathF.Atan2(-forward.Y, MathF.Sqrt(forward.X * forward.X + forward.Z * forward.Z)), 0);
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegrees)
        {
            float angle = 2 * MathF.Acos(MathF.Min(1, MathF.Abs(Quaternion.Dot(from, to)))) / Degree;
            return angle <= maxDegrees ? to : Quaternion.Slerp(from, to, maxDegrees / angle);
        }
    }
}

public class Object
{
    public string name;
    internal bool dead;
    // A destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) => a is null || a.dead ? b is null || b.dead : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    // Copies the object with its components; references to its own parts point at the copy's.
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var source = original as GameObject ?? (original as Component).gameObject;
        var copy = (GameObject)source.MemberwiseClone();
        var map = new Dictionary<Object, Object> { [source] = copy };
        copy.comps = source.comps.ConvertAll(c => (Component)(map[c] = (Component)c.MemberwiseClone()));
        foreach (var c in copy.comps)
            for (var type = c.GetType(); type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(Engine.Members | BindingFlags.DeclaredOnly))
                    if (field.GetValue(c) is Object value && map.TryGetValue(value, out var own)) field.SetValue(c, own);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        Engine.objects.Add(copy);
        return (T)map[original];
    }

    public static void Destroy(GameObject obj, float delay = 0) => Engine.Run(null, Remove(obj, delay));
    static IEnumerator Remove(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        obj.dead = true;
        obj.comps.ForEach(c => c.dead = true);
        Engine.objects.Remove(obj);
    }
}

public class GameObject : Object
{
    public string tag;
    internal List<Component> comps = new();
    public GameObject(string name) { this.name = name; AddComponent<Transform>(); }
    public Transform transform => GetComponent<Transform>();
    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
    public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; comps.Add(c); return c; }
    /// <summary>
    /// A tag that no object carries gives null here, and so does a tag that was never defined,
    /// whereas Unity throws for a tag missing from its tag manager.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(g => g.tag == tag);
    public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.Identity;
    public Vector3 forward => Vector3.Transform(Vector3.UnitZ, rotation);
    public void Rotate(float x, float y, float z) => rotation *= Quaternion.CreateFromYawPitchRoll(y * Maths.Degree, x * Maths.Degree, z * Maths.Degree);
    public void LookAt(Vector3 point) => rotation = Quaternion.LookRotation(point - position);
}

public class Collider : Component { public float radius = 0.5f; }
public class Collision { public Collider collider; }
public struct RaycastHit { public Collider collider; }
// The speaker's stand-in.
public class AudioSource : Component { public void Play() => Console.WriteLine(gameObject.name + " plays its sound"); }

// Mass 1: a force adds itself times the frame step to velocity, an impulse adds itself.
public class Rigidbody : Component
{
    public Vector3 velocity;
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += mode == ForceMode.Impulse ? force : force * Time.deltaTime;
    public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
}

public class MonoBehaviour : Component
{
    internal bool started;
    /// <summary>
    /// Nothing is returned here, while Unity's StartCoroutine returns a Coroutine handle.
    /// </summary>
    public void StartCoroutine(string methodName) => Engine.Run(this, (IEnumerator)Engine.Send(this, methodName));
}

public static class Physics
{
    // The nearest collider that the ray enters within maxDistance, passing over one it starts inside.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
    {
        hit = default;
        direction = Vector3.Normalize(direction);
        foreach (var c in Engine.All<Collider>())
        {
            var toCentre = c.transform.position - origin;
            float along = Vector3.Dot(toCentre, direction), r2 = c.radius * c.radius, chord = r2 - toCentre.LengthSquared() + along * along;
            if (toCentre.LengthSquared() < r2 || along < 0 || chord < 0) continue;
            along -= MathF.Sqrt(chord);
            if (along <= maxDistance) { maxDistance = along; hit.collider = c; }
        }
        return hit.collider != null;
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius) =>
        Engine.All<Collider>().Where(c => Vector3.Distance(c.transform.position, position) < radius + c.radius).ToArray();
}

// The frame loop: Start before a script's first frame, then FixedUpdate, physics, Update, agents, coroutines.
public static class Engine
{
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public static List<GameObject> objects = new();
    public static int frame;
    public static float time => frame * Time.deltaTime;
    static List<(MonoBehaviour owner, IEnumerator routine, float wake)> routines = new();
    static HashSet<(Collider, Collider)> contacts = new();

    public static void Reset() { objects.Clear(); routines.Clear(); contacts.Clear(); frame = 0; }
    internal static T[] All<T>() => objects.SelectMany(g => g.comps).OfType<T>().ToArray();
    static void Report(Exception e) { var x = e.GetBaseException(); Console.WriteLine($"{x.GetType().Name}: {x.Message}"); }

    // Calls a script's method by name, public or private.
    internal static object Send(MonoBehaviour script, string method, params object[] args)
    {
        try { return script.GetType().GetMethod(method, Members)?.Invoke(script, args); }
        catch (Exception e) { Report(e); return null; }
    }

    // Runs a coroutine to its next yield; WaitForSeconds resumes it that much later, any other yield next frame.
    internal static void Run(MonoBehaviour owner, IEnumerator routine)
    {
        try { if (routine.MoveNext()) routines.Add((owner, routine, time + (routine.Current is WaitForSeconds w ? w.seconds : Time.deltaTime))); }
        catch (Exception e) { Report(e); }
    }

    public static void Frame()
    {
        frame++;
        var scripts = All<MonoBehaviour>();
        foreach (var s in scripts.Where(s => !s.started)) { s.started = true; Send(s, "Start"); }
        // FixedUpdate runs exactly once a frame here, whereas Unity runs it on its own fixed step,
        // zero or more times a frame.
        foreach (var s in scripts) Send(s, "FixedUpdate");
        foreach (var body in All<Rigidbody>()) body.transform.position += body.velocity * Time.deltaTime;
        var colliders = All<Collider>();
        var touching = new HashSet<(Collider, Collider)>();
        foreach (var a in colliders)
            foreach (var b in colliders)
                if (a != b && Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius && touching.Add((a, b)) && !contacts.Contains((a, b)))
                    foreach (var s in a.gameObject.comps.OfType<MonoBehaviour>()) Send(s, "OnCollisionEnter", new Collision { collider = b });
        contacts = touching;
        foreach (var s in scripts) Send(s, "Update");
        foreach (var agent in All<AI.NavMeshAgent>()) agent.Move();
        var due = routines.FindAll(r => r.wake <= time + 1e-4f);
        routines.RemoveAll(due.Contains);
        foreach (var r in due) if (r.owner?.dead != true) Run(r.owner, r.routine);
        Input.last = new(Input.keys);
    }
}
