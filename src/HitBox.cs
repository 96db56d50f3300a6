using UnityEngine;

/// <summary>
/// A child collider that belongs to an IHitBoxParent.
/// </summary>
public class HitBox : MonoBehaviour
{
}
