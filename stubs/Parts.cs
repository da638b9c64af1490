// A plain stand-in for the Unity engine: maths, physics, input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 forward => new(0, 0, 1);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    // Near-equality, as in the engine.
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    /// <summary>
    /// Drops trailing zeros, as in "(12, 0, 9.8)", whereas Unity prints a fixed number of decimals.
    /// </summary>
    public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        var distance = (target - current).magnitude;
        return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = Cross(u, v) * 2;
        return v + t * q.w + Cross(u, t);
    }
}

public struct Quaternion(float x, float y, float z, float w)
{
    public float x = x, y = y, z = z, w = w;
    public static Quaternion identity => new(0, 0, 0, 1);

    // A turn about the vertical axis, then a tilt, so that z points along forward.
    public static Quaternion LookRotation(Vector3 forward)
    {
        var yaw = MathF.Atan2(forward.x, forward.z) / 2;
        var pitch = MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)) / 2;
        var (sy, cy, sp, cp) = (MathF.Sin(yaw), MathF.Cos(yaw), MathF.Sin(pitch), MathF.Cos(pitch));
        return new(cy * sp, sy * cp, -sy * sp, cy * cp);
    }
}

public static class Mathf
{
    public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color red => new(1, 0, 0, 1);
    public static Color white => new(1, 1, 1, 1);
}

// A sphere of a radius.
public class Collider : Component
{
    public float radius = 0.5f;
    public bool isTrigger;
}

public struct Ray(Vector3 origin, Vector3 direction)
{
    public Vector3 origin = origin, direction = direction;
}

public struct RaycastHit
{
    public Collider collider;
}

public static class Physics
{
    // Triggers are passed through.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        hitInfo = default;
        // Always skips triggers, whereas Unity's default queries hit them.
        foreach (var collider in PlayerLoop.Active().Select(obj => obj.GetComponent<Collider>()).Where(collider => collider != null && !collider.isTrigger))
        {
            var toCentre = collider.transform.position - ray.origin;
            var along = Vector3.Dot(toCentre, ray.direction);
            if ((layerMask & 1 << collider.gameObject.layer) != 0 && along >= 0 && along <= maxDistance && (toCentre - ray.direction * along).magnitude <= collider.radius)
            {
                maxDistance = along;
                hitInfo.collider = collider;
            }
        }
        return hitInfo.collider != null;
    }
}

public struct LayerMask
{
    // The project's layer names, registered by the host.
    public static List<string> layerNames = ["Default"];
    public static int NameToLayer(string layerName) => layerNames.IndexOf(layerName);
    public static int GetMask(params string[] layerNames) => layerNames.Sum(name => 1 << NameToLayer(name));
}

// Looks straight down: a screen point moves the ray by x on X and y on Z.
public class Camera : Component
{
    public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
    public Ray ScreenPointToRay(Vector3 pos) => new(transform.position + new Vector3(pos.x, 0, pos.y), new Vector3(0, -1, 0));
}

// Set by the host; mouseDown holds for one frame.
public static class Input
{
    public static Vector3 mousePosition;
    public static bool mouseDown;
    public static Dictionary<string, float> axes = [];
    public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    /// <summary>
    /// Returns the stored value at once, whereas Unity eases keyboard axes toward their target.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}

public class Animator : Component
{
    Dictionary<string, bool> parameters = [];
    public void SetBool(string name, bool value) => parameters[name] = value;
    public bool GetBool(string name) => parameters.GetValueOrDefault(name);
    public void SetTrigger(string name) => SetBool(name, true);
    public void ResetTrigger(string name) => SetBool(name, false);
}

public class ParticleSystem : Component
{
    float stopTime;
    public bool isPlaying => Time.time < stopTime;
    // Every effect here lasts one second.
    public void Play() => stopTime = Time.time + 1f;
}

public class LineRenderer : Component
{
    public bool enabled = true;
    Vector3[] positions;
    public void SetPositions(Vector3[] positions) => this.positions = positions;
    public Vector3 GetPosition(int index) => positions[index];
}

public class Material
{
    public Color color = Color.white;
}

public class MeshRenderer : Component
{
    public Material material = new();
}
