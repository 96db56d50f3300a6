/*
 * Flies a projectile that homes back toward its firing actor, bounces off ground and enemies,
 * damages the enemies it strikes, and leaves fading afterimages. It returns to the pool once it
 * has flown more than two seconds and is within one unit of the shooter, or when its life runs
 * out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShotBoomerang : Shot {
	Queue<Transform> afterImgs = new Queue<Transform>();
	Vector3 oldPos;
	RaycastHit hit;
	float t = 0;
	float t_delT;

	float t_afterImg;

	Transform targetTr;
	Vector3 fromOffset;

	[SerializeField] AnimationCurve curve_rotDamp;
	[SerializeField] AnimationCurve curve_speed;

	[SerializeField] Transform meshTr;
	
	protected override void Awake() {
		base.Awake();
		// Ten afterimage copies are made once per instance and reused, so a pooled boomerang never
		// creates them again.
		for ( int i = 0 ; i < 10 ; i++ ) {
			Transform afterImg = Instantiate(meshTr);
			afterImg.gameObject.SetActive(false);
			afterImg.SetParent(this.tr);
			afterImgs.Enqueue(afterImg);
		}
	}
	public override void Init(DmgInfo _d) {
		d = _d;
		t = 0;
		oldPos = tr.position;
		targetTr = d.from.tr;
		fromOffset = d.from.centerOffset;
		tr.position = tr.position + tr.forward*0.001f;
	}
	void Update() {
		delT = Time.deltaTime;
		t += delT;
		if(t < life) {
			Vector3 toTarget = targetTr.position + fromOffset - tr.position;
			float toTargetDist = toTarget.magnitude;
			// Both curves are sampled at 0.3 times the elapsed time, so at t = 2 they read at 0.6;
			// each value is scaled by 25, and speed also by frame time.
			float t_rotDamp = t * 0.3f;
			float rotDamp = curve_rotDamp.Evaluate(t_rotDamp) * 25; // t후반엔 0 나온다.
			float speed = curve_speed.Evaluate(t_rotDamp) * 25 * delT; // t후반엔 0 나온다.
			
			// 타겟을 추적만하는 로직
			tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(toTarget), delT * rotDamp);
			tr.position += tr.forward * speed;
			meshTr.rotation *= Quaternion.Euler(0, 1600 * delT, 0);
			// 잔상 효과
			if (t_afterImg > 0.07f) {
				t_afterImg = 0;
				Transform afterImg = afterImgs.Dequeue();
				Material mat = afterImg.GetComponent<MeshRenderer>().material;
				afterImg.SetParent(null);
				afterImg.position = meshTr.position;
				afterImg.rotation = meshTr.rotation;
				afterImg.gameObject.SetActive(true);
				// Alpha goes from 0.7 to -0.3, so the image is fully transparent for its last
				// stretch before it is queued and hidden again.
				LeanTween.value(gameObject, t=>{
					mat.SetAlpha(t);
				},0.7f, -0.3f, 0.35f).setOnComplete(()=>{
					afterImg.SetParent(meshTr);
					afterImgs.Enqueue(afterImg);
					afterImg.gameObject.SetActive(false);
				});
				LeanTween.delayedCall(gameObject, 0.35f, ()=>{
				});
			} else {
				t_afterImg += delT;
			}

			// 광선 쏘기
			if (Physics.SphereCast(oldPos, 0.55f, tr.forward, out hit, speed * 2, lmask_attackable)) {
				GameObject go = hit.transform.gameObject;
				
				// 땅일 시 반사
				if (go.layer == 0) {
					// Capping t at 1.5 on a hit delays the destroy check by at least half a second
					// and moves the curve sampling back.
					this.t = Mathf.Min(this.t, 1.5f);
					tr.forward = Vector3.Reflect(tr.forward, hit.normal);
					// 이펙트 처리
					if (p_hit) {
						PoolManager.ins.GetObjectFromPool(p_hit, hit.point, Quaternion.FromToRotation(p_hit.forward, hit.normal));
					}
				}
				// 적에게 타격시
				else if (!go.CompareTag(d.from.tag)) {
					this.t = Mathf.Min(this.t, 1.5f);
					// The force is taken before the bounce, so the enemy is pushed along the
					// incoming path.
					Vector3 forceBefore = tr.forward * 15;
					tr.forward = Vector3.Reflect(tr.forward, hit.normal);
					// 이펙트 처리
					if (p_hit) {
						PoolManager.ins.GetObjectFromPool(p_hit, hit.point, Quaternion.FromToRotation(p_hit.forward, hit.normal));
					}
					// 대미지 처리
					d.force = forceBefore;
					go.SendMessage("OnHit", d, SendMessageOptions.DontRequireReceiver);
				}
			}

			// 파괴
			if(this.t > 2 && toTargetDist < 1) {
				PoolManager.ins.ReturnObjToPool(d.p, this);
			}

			// oldPos참조 업데이트
			oldPos = tr.position;
		} else {
			PoolManager.ins.ReturnObjToPool(d.p, this);
		}
	}
}
