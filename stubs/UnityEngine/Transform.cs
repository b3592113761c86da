// Stand-in for the Unity engine (Transform, RectTransform), not the engine itself: written for this project.
// Left-handed, +Z forward, +Y up; each parent applies scale, then rotation, then translation.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    private Vector3 localPos, localScl = Vector3.one;
    private Quaternion localRot = Quaternion.identity;
    private Transform parentT;
    private readonly List<Transform> children = new List<Transform>();

    internal Transform() { }

    public Vector3 localPosition { get => localPos; set => localPos = value; }
    public Quaternion localRotation { get => localRot; set => localRot = value; }
    public Vector3 localScale { get => localScl; set => localScl = value; }
    public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

    public Vector3 position
    {
        get => parentT is null ? localPos : parentT.TransformPoint(localPos);
        set => localPos = parentT is null ? value : parentT.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => parentT is null ? localRot : parentT.rotation * localRot;
        set => localRot = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => parentT is null ? localScl : Mul(parentT.lossyScale, localScl);
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 right => rotation * Vector3.right;
    public Transform parent { get => parentT; set => SetParent(value, true); }
    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// Only a direct child with exactly this name matches in this stub; Unity's Find also takes a
    /// slash-separated path to a deeper descendant.
    /// </summary>
    public Transform Find(string name) => children.Find(c => c.gameObject.name == name);
    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        for (var t = p; t is not null; t = t.parentT)
        {
            if (ReferenceEquals(t, this)) return;
        }
        if (ReferenceEquals(p, parentT)) return;
        bool was = gameObject.activeInHierarchy;
        Vector3 worldPos = position, worldScale = lossyScale;
        Quaternion worldRot = rotation;
        Link(p);
        if (worldPositionStays)
        {
            position = worldPos;
            rotation = worldRot;
            localScl = p is null ? worldScale : Div(worldScale, p.lossyScale);
        }
        EngineLoop.ActiveChanged(gameObject, was);
    }

    public Vector3 TransformPoint(Vector3 point)
    {
        Vector3 p = localRot * Mul(point, localScl) + localPos;
        return parentT is null ? p : parentT.TransformPoint(p);
    }

    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        Vector3 p = parentT is null ? point : parentT.InverseTransformPoint(point);
        return Div(Quaternion.Inverse(localRot) * (p - localPos), localScl);
    }

    public void LookAt(Transform target) => LookAt(target.position);

    public void LookAt(Vector3 worldPosition)
    {
        Vector3 direction = worldPosition - position;
        if (direction.sqrMagnitude > 1e-10f)
            rotation = Quaternion.LookRotation(direction, Vector3.up);
    }

    // Re-parents keeping local values, with no messages.
    internal void Link(Transform p)
    {
        parentT?.children.Remove(this);
        parentT = p;
        p?.children.Add(this);
    }

    internal void TakeOver(Transform old)
    {
        (localPos, localRot, localScl, parentT) = (old.localPos, old.localRot, old.localScl, old.parentT);
        children.AddRange(old.children);
        old.children.Clear();
        children.ForEach(c => c.parentT = this);
        if (parentT is not null)
            parentT.children[parentT.children.IndexOf(old)] = this;
        old.parentT = null;
    }

    private static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    private static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
}

public class RectTransform : Transform
{
    public Vector2 anchoredPosition;
    public Vector2 sizeDelta = new Vector2(100, 100);
    public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);

    internal RectTransform() { }
}
