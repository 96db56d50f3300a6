/*
 * Contract for objects a Spawner can respawn, given the Spawner and its Spawned entry.
 */
using UnityEngine;

public interface IRespawnable
{
	void Respawn(Spawner spawner, Spawner.Spawned spanwed);
}
