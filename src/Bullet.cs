using UnityEngine;

public class Bullet : Shot {
	[SerializeField] TrailRenderer[] trails;
	RaycastHit hit;
	Vector3 oldPos;
	float t_life;
	float t_delT;
	float rayDist;

	GameObject lastHitEnemyGo;
	
	public override void Init(DmgInfo _d) {
		d = _d;
		t_life = 0;
		oldPos = tr.position;
		// The ray length is set from the first frame's step, with at least 0.5; a longer step later
		// is cast whole.
		rayDist = Mathf.Max(0.5f, d.speed * Time.deltaTime);
		reflectCnt_ = reflectCnt;
		penatrateCnt_ = penatrateCnt;
		lastHitEnemyGo = null;
	}
	void Update() {
		delT = Time.deltaTime;
		t_life += delT;
		if(t_life < life) {
			float dist = d.speed * delT;
			Vector3 distVec = tr.forward*dist;
			// The ray starts at last frame's position, so hits between frames are caught.
			// The enemy hit last is passed through, so it spends no further counts while the ray still
			// reaches it.
			if(Physics.Raycast(oldPos, distVec, out hit, Mathf.Max(rayDist, dist), lmask_attackable) && hit.transform.gameObject != lastHitEnemyGo){
				GameObject hitGo = hit.transform.gameObject;
				bool shouldReturnToPool = true;
				float dmgRate = 1f;
				if(reflectCnt_ > 0){ // 튕길게 남았으면
					shouldReturnToPool = false;
					reflectCnt_--;
					// Bouncing and piercing can both be used on one hit, and each multiplies dmg
					// by its own rate.
					distVec = Vector3.Reflect(distVec, hit.normal);
					tr.forward = distVec;
					// d is shared by reference, so the reduced damage stays in the DmgInfo passed
					// in.
					dmgRate *= dmgReduceRateOnReflect;
				}
				if(penatrateCnt_ > 0){ // 관통할게 남았으면
					shouldReturnToPool = false;
					penatrateCnt_--;
					dmgRate *= dmgReduceRateOnPenatrate;
				}
				// On the ground layer the shot is pooled before OnHit is sent, while for an enemy
				// OnHit is sent first.
				if(hitGo.layer == 0) { // 아무것도 없는 곳
					DoHitEffect(hit);
					if(shouldReturnToPool){ // 자기 자신 풀링
						for(int i = 0 ; i < trails.Length ; i++){
							trails[i].Clear();
						}
						PoolManager.ins.ReturnObjToPool(d.p, this);
					}
					hitGo.SendMessage("OnHit", d, SendMessageOptions.DontRequireReceiver);
				} else if(!hitGo.CompareTag(d.from.tag)) { // 마지막으로 맞춘 타겟이 아닌 남 인가
					DoHitEffect(hit);
					// A fresh buff is made for every enemy hit, so hits do not share one buff.
					if(buffS.id != Buff.ID.None) {
						d.buff = Buff.MakeBuff(buffS);
						d.buff.ApplyTo(hitGo.GetComponent<Actor>());
					}
					hitGo.SendMessage("OnHit", d, SendMessageOptions.DontRequireReceiver);
					if(shouldReturnToPool){ // 자기 자신 풀링
						// The trails are cleared so that reusing the bullet does not draw a streak
						// from where it was pooled.
						for(int i = 0 ; i < trails.Length ; i++){
							trails[i].Clear();
						}
						PoolManager.ins.ReturnObjToPool(d.p, this);
					}
					lastHitEnemyGo = hitGo; // 현재 맞춘 타겟이 마지막으로 교체
				}
				// What this hit reached took the full damage; the reduced damage counts from the next.
				d.dmg *= dmgRate;
			}
			// The position still moves after the bullet is pooled this frame, but it is inactive
			// and is placed again when reused.
			tr.position = oldPos + distVec;
			oldPos = tr.position;
		} else {
			for(int i = 0 ; i < trails.Length ; i++){
				trails[i].Clear();
			}
			PoolManager.ins.ReturnObjToPool(d.p, this);
		}
	}
}
