/*
 * Contract for an object told, with a start position, that its prod stack is all spent.
 */
using UnityEngine;

public interface IHasProdStack
{
	void OnProdStackAllSpent(Vector2 _burstStartPos);
}
