/*
 * Returns the object to its pool by name after delayToPool seconds; unless posYmove is zero, it
 * first tweens to that world height over one second.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour {
	[SerializeField] float delayToPool;
	Transform tr;
	[SerializeField] float posYmove = -1;

	void Awake() {
		tr = transform;
	}
	void OnEnable() {
		if(posYmove == 0) {
			LeanTween.delayedCall(gameObject, delayToPool, ()=> {
				PoolManager.ins.ReturnObjToPool(tr);
			});
		} else {
			LeanTween.moveY(gameObject, posYmove, 1).setDelay(delayToPool).setOnComplete(()=> {
				PoolManager.ins.ReturnObjToPool(tr);
			});
		}
	}
}
