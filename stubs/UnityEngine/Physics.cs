// Stand-in for Unity's physics and camera: colliders as world bounds, CharacterController, Physics.Raycast, Camera projection.
using System;
using System.Linq;

namespace UnityEngine;

public struct Ray
{
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    public Vector3 GetPoint(float distance) => origin + direction * distance;
}

public struct Bounds
{
    public Vector3 center, extents;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
    public Vector3 size => extents * 2f;
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
    public bool Contains(Vector3 p) => Overlap(p, p);
    public bool Intersects(Bounds b) => Overlap(b.min, b.max);
    bool Overlap(Vector3 lo, Vector3 hi) => min.x <= hi.x && max.x >= lo.x && min.y <= hi.y && max.y >= lo.y && min.z <= hi.z && max.z >= lo.z;
    public bool IntersectRay(Ray ray, out float distance)
    {
        float tmin = 0, tmax = float.MaxValue;
        distance = 0;
        for (int i = 0; i < 3; i++)
        {
            float o = ray.origin[i], d = ray.direction[i], lo = min[i], hi = max[i];
            if (MathF.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            tmin = MathF.Max(tmin, MathF.Min(t1, t2));
            tmax = MathF.Min(tmax, MathF.Max(t1, t2));
            if (tmin > tmax) return false;
        }
        distance = tmin;
        return true;
    }
}

public struct RaycastHit
{
    public Collider collider { get; internal set; }
    public Vector3 point { get; internal set; }
    public float distance { get; internal set; }
    public Transform transform => collider?.transform;
}

public class Collider : Component
{
    [field: SerializeField] public bool enabled { get; set; } = true;
    [field: SerializeField] public bool isTrigger { get; set; }
    public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    internal static float MaxScale(Transform t) { var s = t.lossyScale; return MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z))); }
}

public class BoxCollider : Collider
{
    [field: SerializeField] public Vector3 center { get; set; }
    [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
    public override Bounds bounds
    {
        get
        {
            var e = Vector3.Scale(size * 0.5f, transform.lossyScale);
            var r = transform.rotation;
            Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
            var ext = new Vector3(MathF.Abs(ax.x) + MathF.Abs(ay.x) + MathF.Abs(az.x), MathF.Abs(ax.y) + MathF.Abs(ay.y) + MathF.Abs(az.y), MathF.Abs(ax.z) + MathF.Abs(ay.z) + MathF.Abs(az.z));
            return new Bounds(transform.TransformPoint(center), ext * 2f);
        }
    }
}

// Move only displaces the transform: nothing blocks it and there is no ground to fall to.
public class CharacterController : Collider
{
    [field: SerializeField] public Vector3 center { get; set; }
    [field: SerializeField] public float height { get; set; } = 2f;
    [field: SerializeField] public float radius { get; set; } = 0.5f;
    public override Bounds bounds
    {
        get
        {
            var s = MaxScale(transform);
            return new Bounds(transform.TransformPoint(center), new Vector3(2 * radius * s, MathF.Max(height, 2 * radius) * s, 2 * radius * s));
        }
    }
    public void Move(Vector3 motion)
    {
        if (!enabled) return;
        transform.position += motion;
    }
}

public static class Physics
{
    public const int DefaultRaycastLayers = -5;

    // Nearest enabled collider on an active object whose bounds the ray enters (rays starting inside a collider miss it).
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
        hitInfo = World.Ordered().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.comps.OfType<Collider>())
            .Select(c => c.enabled && !c.bounds.Contains(ray.origin) && c.bounds.IntersectRay(ray, out var d) && d <= maxDistance
                ? new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) } : default)
            .Where(h => h.collider != null).OrderBy(h => h.distance).FirstOrDefault();
        return hitInfo.collider != null;
    }
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
        Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
}

public class Camera : Behaviour
{
    [field: SerializeField] public float fieldOfView { get; set; } = 60f;
    public float aspect => (float)Screen.width / Screen.height;
    public static Camera main => World.Ordered().Where(g => g.activeInHierarchy && g.tag == "MainCamera").SelectMany(g => g.comps.OfType<Camera>()).FirstOrDefault(c => c.enabled);
    float TanHalf => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

    /// <summary>
    /// The ray starts at the camera's position, unlike Unity, whose ScreenPointToRay starts the ray
    /// on the camera's near clip plane.
    /// </summary>
    public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position,
        transform.rotation * new Vector3((2f * pos.x / Screen.width - 1f) * TanHalf * aspect, (2f * pos.y / Screen.height - 1f) * TanHalf, 1f));
}
