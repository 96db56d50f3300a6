using UnityEngine;

/// <summary>
/// Spawns IRespawnable objects and hands each its Spawned record.
/// </summary>
public class Spawner : MonoBehaviour
{
    /// <summary>
    /// The record of one spawned object.
    /// </summary>
    [System.Serializable]
    public class Spawned
    {
    }
}
