/*
 * Drives a homing projectile on a fixed delT tick. Its turn rate ramps up while it approaches its
 * target and decays once the target is nearly beside or behind it, so a missed target is overshot
 * rather than circled. Each tick it moves one step and raycasts ahead for a hit.
 */
using UnityEngine;
public class ShotGuided : Shot {

	Transform targetTr;
	Vector3 oldPos;
	Vector3 targetOffset;
	RaycastHit hit;
	float speed;
	float t_life;
	float t_delT;
	[SerializeField] float maxRotDamp = 10;
	float rotateDamp;
	bool isPassBy;
	[SerializeField] float speedToMaxDamp = 8;

	public override void Init(DmgInfo _d)
	{
		d = _d;
		t_life = 0;

		// speed holds the distance per tick, not per second.
		speed = _d.speed * delT;
		isPassBy = false;
		oldPos = tr.position;
		if (d.to) {
			targetTr = d.to.tr;
			targetOffset = d.to.centerOffset;
		} else {
			targetTr = null;
		}
		rotateDamp = 0f;
	}

	void Update() 
	{
		t_delT += Time.deltaTime;
		if (t_delT < delT) {
			return;
		}
		// Any time left over past delT is discarded rather than carried into the next tick.
		t_delT = 0f;
		t_life += delT;
		//life
		if (t_life < life) {
			//pass by ?
			if (isPassBy == false && targetTr) {
				//point of z coord state.
				var p = tr.InverseTransformPoint (targetTr.position);
				// The local z is the target's distance ahead along the missile's forward axis.
				// Once it drops below 1.2, homing starts to fade for good.
				if (p.z < 1.2f) {
					isPassBy = true;
				}
			} 
			//rotate damping
			if (isPassBy == true) {
				rotateDamp = Mathf.Lerp (rotateDamp, 0, delT * 5);
			} else {
				if (rotateDamp < maxRotDamp) {
					// With the defaults, the turn rate grows 8 per second and reaches the cap of
					// 10 after about 1.25 s.
					rotateDamp += delT * speedToMaxDamp;
				}
			}

			//rotation
			if(targetTr){
				var diff = (targetTr.position + targetOffset) - tr.position;
				var targetRot = Quaternion.LookRotation (diff);
				tr.rotation = Quaternion.Lerp (tr.rotation, targetRot, delT * rotateDamp);
			}
			tr.position += tr.forward * speed;
			//hit
			if (Physics.Raycast (oldPos, tr.forward, out hit, speed * 3, lmask_attackable)) {
				GameObject g = hit.transform.gameObject;
				if (g.layer == 0) {
					DoHitEffect(hit);
					PoolManager.ins.ReturnObjToPool (d.p, this);
				} else if (g.CompareTag (d.from.tag) == false) {
					//deal damage
					DoHitEffect(hit);
					d.force = tr.forward * 10;
					if (buffS.id != Buff.ID.None) {
						// The buff is made and applied before OnHit is sent, so receivers see it
						// already set in d.
						d.buff = Buff.MakeBuff (buffS);
						d.buff.ApplyTo(g.GetComponent<Actor> ());
					}
					g.SendMessage ("OnHit", d, SendMessageOptions.DontRequireReceiver);

					PoolManager.ins.ReturnObjToPool (d.p, this);
				}
			}
			oldPos = tr.position;
		} else {
			PoolManager.ins.ReturnObjToPool (d.p, this);
		}
	}
}
