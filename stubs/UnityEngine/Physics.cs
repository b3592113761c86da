// Stand-in for the Unity engine (physics: Ray, RaycastHit, colliders, Rigidbody, Physics.Raycast), not the
// engine itself: written for this project. No simulation; raycasts test enabled sphere colliders only.
namespace UnityEngine;

public struct Ray
{
    private Vector3 dir;

    public Ray(Vector3 origin, Vector3 direction) => (this.origin, dir) = (origin, direction.normalized);

    public Vector3 origin { get; set; }
    public Vector3 direction { get => dir; set => dir = value.normalized; }

    public Vector3 GetPoint(float distance) => origin + dir * distance;
}

public struct RaycastHit
{
    public Vector3 point { get; internal set; }
    public float distance { get; internal set; }
    public Collider collider { get; internal set; }
    public Rigidbody rigidbody => collider?.attachedRigidbody;
    public Transform transform => rigidbody is not null ? rigidbody.transform : collider?.transform;
}

public class Collider : Component
{
    [SerializeField] private bool m_Enabled = true;

    public bool enabled { get => m_Enabled; set => m_Enabled = value; }

    // The Rigidbody on this object or its nearest parent.
    public Rigidbody attachedRigidbody
    {
        get
        {
            var t = transform;
            while (t is not null && t.GetComponent<Rigidbody>() is null)
                t = t.parent;
            return t?.GetComponent<Rigidbody>();
        }
    }
}

public class SphereCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;
}

public class Rigidbody : Component
{
    public bool isKinematic, useGravity = true;
}

public static class Physics
{
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        => Raycast(new Ray(origin, direction), out hitInfo, maxDistance);

    // Nearest hit; spheres that contain the ray origin are ignored.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
    {
        hitInfo = default;
        // Only sphere colliders are tested, and this stub has no layer mask or trigger handling.
        // Unity's raycast also hits box, capsule and mesh colliders, skips the Ignore Raycast
        // layer by default and can filter by layer mask.
        foreach (var sphere in EngineLoop.FindAll<SphereCollider>().FindAll(s => s.enabled))
        {
            Vector3 scale = sphere.transform.lossyScale, offset = ray.origin - sphere.transform.TransformPoint(sphere.center);
            float r = sphere.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            float b = Vector3.Dot(offset, ray.direction), c = offset.sqrMagnitude - r * r, discriminant = b * b - c;
            float distance = -b - Mathf.Sqrt(discriminant);
            if (c > 0 && discriminant >= 0 && distance >= 0 && distance <= maxDistance && (hitInfo.collider is null || distance < hitInfo.distance))
                hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = sphere };
        }
        return hitInfo.collider is not null;
    }
}
