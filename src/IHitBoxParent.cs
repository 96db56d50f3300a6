/*
 * Contract for owners of HitBox objects, told when a box takes damage or meets a collider.
 */
using UnityEngine;

public interface IHitBoxParent
{
	void OnHitHitBox(HitBox hitBox, DmgInfo d);
	void OnHitBoxTrigger(HitBox hitBox, Collider col);
}
