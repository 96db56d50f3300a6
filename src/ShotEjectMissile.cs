/*
 * Drives a missile in three timed phases inside one coroutine. First it drifts forward from its
 * launcher, then it turns toward a target, then it flies and raycasts for hits until its life runs
 * out. The launcher's transform is cached at the start. The missile keeps following the launcher
 * until the flight phase begins. During flight, each step's travel distance is also the raycast
 * length, so nothing is skipped between frames. A penetration counter lets the missile pass
 * through hits, losing damage each time, before it goes back to the pool.
 */
using UnityEngine;
using System.Collections;
public class ShotEjectMissile : Shot {
	[SerializeField] AnimationCurve curve_ejectSpeed;
	[SerializeField] AnimationCurve curve_speed;
	public override void Init(DmgInfo _d){
		base.Init (_d);
		StartCoroutine("IEnum_update");
	}

	IEnumerator IEnum_update(){
		var t = 0f;
		var pos = Vector3.zero;
		var fromTr = d.from.tr;
		// t rises at 2 per second, so this eject phase lasts about 0.5 s. The offset grows 10
		// units per second along forward, and the missile eases toward launcher position plus
		// offset.
		while (t < 1f) {
			t += Time.deltaTime *2f;
			pos += tr.forward * 10 * Time.deltaTime;
			tr.position = Vector3.Lerp (tr.position, fromTr.position + pos, Time.deltaTime * 5);
			yield return null;
		}
		if (d.to == null) {
			// A target is searched for only after ejecting, from the launcher's position at that
			// moment.
			d.to = Detector.GetClosestActor(d.from.tag, d.from.tr.position,d.from.tr, 30, 256);
		}
		var initRot = tr.rotation;
		t = 0f;
		// The turn phase lasts about 0.67 s. Without a target the missile just waits here, neither
		// moving nor turning.
		while (t < 1f) {
			t += Time.deltaTime * 1.5f;
			if(d.to){
				var diff = (d.to.tr.position + d.to.centerOffset) - tr.position;
				var targetRot = Quaternion.LookRotation (diff);
				tr.position = Vector3.Lerp (tr.position, fromTr.position + pos, Time.deltaTime * 5);
				tr.rotation = Quaternion.Lerp (initRot, targetRot, t);
			}
			yield return null;
		}

		var oldPos = tr.position;
		t = 0f;
		penatrateCnt_ = penatrateCnt;
		//hit
		while (t < life) {
			t += Time.deltaTime;
			// The curve is sampled at twice the elapsed time, and the result is scaled to this
			// frame's travel distance.
			var speedD = curve_speed.Evaluate (t * 2) * d.speed * Time.deltaTime;
			tr.position += tr.forward * speedD;
			RaycastHit hit;
			if (Physics.Raycast (oldPos, tr.forward, out hit, speedD, lmask_attackable)) {
				GameObject g = hit.transform.gameObject;
				bool shouldReturnToPool = true;
				// Any raycast hit uses up one penetration, whatever its layer or tag. For example,
				// with a count of 2, dmg 100 and a rate of 0.5, the first two hits deal 100 and
				// then 50. The third hit deals 25 and ends the shot.
				if (penatrateCnt_ > 0) {
					shouldReturnToPool = false;
					penatrateCnt_ --;
				}
				if (g.layer == 0) {
					if (p_hit) {
						PoolManager.ins.GetObjectFromPool (p_hit, hit.point, Quaternion.FromToRotation (p_hit.forward, hit.normal));
					}
					if (shouldReturnToPool) {
						PoolManager.ins.ReturnObjToPool(d.p, this);
					}
				} else if (g.CompareTag (d.from.tag) == false) {
					//deal damage
					g.SendMessage ("OnHit", d, SendMessageOptions.DontRequireReceiver);
					if (p_hit) {
						PoolManager.ins.GetObjectFromPool (p_hit, hit.point, Quaternion.FromToRotation (p_hit.forward, hit.normal));
					}
					if (buffS.id != Buff.ID.None) {
						d.buff = Buff.MakeBuff (buffS);
						d.buff.ApplyTo(g.GetComponent<Actor> ());
					}
					if (shouldReturnToPool) {
						PoolManager.ins.ReturnObjToPool(d.p, this);
					}
				}
				if (shouldReturnToPool == false) {
					d.dmg *= dmgReduceRateOnPenatrate;
				}
			}
			oldPos = tr.position;
			yield return null;
		}
		// Life is over, so the missile is returned even if it never hit anything.
		PoolManager.ins.ReturnObjToPool(d.p, this);
	}
}
