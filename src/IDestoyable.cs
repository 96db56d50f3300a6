/*
 * Contract for objects that react to being hit with a DmgInfo.
 */
using UnityEngine;

public interface IDestoyable
{
	void OnHit(DmgInfo d);
}
