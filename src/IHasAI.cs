/*
 * Contract for melee and ranged attack calls against a target Transform, the ranged one with a
 * position offset.
 */
using UnityEngine;

public interface IHasAI
{
	void OnMeleeAttack(Transform target);
	void OnRangeAttack(Transform target, Vector3 targetPosOffset);
}
