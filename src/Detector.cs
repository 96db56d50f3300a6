using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds actors of another side (tag) around a point, nearest first.
/// </summary>
public static class Detector
{
    /// <summary>
    /// The nearest actor whose tag is not myTag within radius of pos on the masked layers, other
    /// than the one at except; null when there is none.
    /// </summary>
    public static Actor GetClosestActor(string myTag, Vector3 pos, Transform except, float radius, int layerMask)
    {
        List<Transform> ts = GetClosestTargets(myTag, pos, except, radius, layerMask);
        if (ts.Count == 0)
            return null;
        return ts[0].GetComponent<Actor>();
    }

    /// <summary>
    /// The transforms of the actors whose tag is not myTag within radius of pos on the masked
    /// layers, other than the one at except, nearest first. Each actor is listed once, even with
    /// several colliders.
    /// </summary>
    public static List<Transform> GetClosestTargets(string myTag, Vector3 pos, Transform except, float radius, int layerMask)
    {
        List<Actor> actors = new List<Actor>();
        Collider[] cols = Physics.OverlapSphere(pos, radius, layerMask);
        for (int i = 0; i < cols.Length; i++)
        {
            Actor a = FindActor(cols[i].transform);
            if (a == null || actors.Contains(a))
                continue;
            if (a.tr == except || a.CompareTag(myTag))
                continue;
            actors.Add(a);
        }
        actors.Sort((x, y) => (x.tr.position - pos).sqrMagnitude.CompareTo((y.tr.position - pos).sqrMagnitude));

        List<Transform> ts = new List<Transform>();
        for (int i = 0; i < actors.Count; i++)
        {
            ts.Add(actors[i].tr);
        }
        return ts;
    }

    /// <summary>
    /// The actor on the collider's object or on the nearest object above it.
    /// </summary>
    static Actor FindActor(Transform t)
    {
        while (t != null)
        {
            Actor a = t.GetComponent<Actor>();
            if (a != null)
                return a;
            t = t.parent;
        }
        return null;
    }
}
