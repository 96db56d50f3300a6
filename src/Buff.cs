using UnityEngine;

/// <summary>
/// An effect a shot leaves on the actor it hits. Shots make a fresh buff from their S for every hit.
/// </summary>
public class Buff
{
    public enum ID
    {
        None
    }

    /// <summary>
    /// A struct, so a shot's buffS is never null, even on a shot that no inspector filled.
    /// </summary>
    [System.Serializable]
    public struct S
    {
        public ID id;
    }

    public S s;
    public Actor target;

    public static Buff MakeBuff(S s)
    {
        return new Buff() { s = s };
    }

    public void ApplyTo(Actor actor)
    {
        target = actor;
    }
}
