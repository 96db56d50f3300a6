/*
 * Flings a pooled money object with physics for 2 seconds, then homes it onto destPos each physics
 * step; the caller's callback runs on arrival or timeout, just before the object returns to the
 * pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Money3D : MonoBehaviour {

    [SerializeField] Rigidbody rg;
    [SerializeField] Collider col;
	public Transform tr;
	[SerializeField] Vector3 destPos;

      public void Init(System.Action _actOnMoveFinish) {
		StartCoroutine("IEnum_start",_actOnMoveFinish);
	}

    IEnumerator IEnum_start(System.Action _actOnMoveFinish) {
        rg.isKinematic = false;
        rg.useGravity = true;
        col.isTrigger = false;

        // bg 상승운동
        rg.AddForce(new Vector3(Random.Range(-7f,7f), Random.Range(3f,7f), Random.Range(-7f,7f)), ForceMode.VelocityChange);
        rg.AddRelativeTorque(new Vector3(0f, Random.Range(-20f, 20f), 0f), ForceMode.VelocityChange);

        yield return new WaitForSeconds(2f);

        rg.useGravity = false;
        // Trigger mode lets the coin pass through colliders while homing.
        col.isTrigger = true;

        var t = 0f;

        // 도착지로 날아가서 꽂힘
        while(true) {
            t += Time.fixedDeltaTime;
            var diff = destPos - rg.position;
            var dist = diff.magnitude;
            // Homing only continues while dist is at least 1.5, where diff*3 has length 4.5 or
            // more, so this clamp always yields a velocity change of length 1 per step.
            var force = Vector3.ClampMagnitude(diff * 3f , 1f);
            if(dist < 1.5f) break;
            // Ends homing after 5 seconds of physics steps even if destPos was not reached.
            if(t > 5f) break;
            rg.AddForce(force, ForceMode.VelocityChange);
            yield return new WaitForFixedUpdate();
        }

        rg.velocity = Vector3.zero;
        _actOnMoveFinish?.Invoke();
        PoolManager.ins.ReturnObjToPool(tr);
    }
}
