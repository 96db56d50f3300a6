/*
 * Sibling of the fixed-tick thrown projectile that uses a configurable sphere radius and unscaled
 * gravity. Every shot here bounces maxBounceCnt times before any contact counts as a hit. When its
 * life ends, it spawns its hit effect at its final position before returning to the pool.
 */
using UnityEngine;

public class ThrowableNonPhysicsSpherecast : Shot {
	[SerializeField] int maxBounceCnt = 3;
	[SerializeField] float bounceFactor = 0.3f;
	[SerializeField] float shotRadius = 0.05f;
	Vector3 vel;
	Vector3 oldPos;
	RaycastHit hit;
	Vector3 gravity;
	[SerializeField] bool isDestroyOnHit;
	[SerializeField] bool isFaceVelDir;
	[SerializeField] bool isArrow;
	[SerializeField] bool isDmgOnHit;
	[SerializeField] Transform meshRoot;
	Transform hitTr;
	int bounceCnt;
	float leftLife;
	float t_deltaT;
	bool isStoped;

	protected override void Awake()
	{
		base.Awake ();
		// World gravity is used as is, with no per-shot multiplier.
		gravity = Physics.gravity;
	}

	public override void Init(DmgInfo _d)
	{
		leftLife = life;
		d = _d;
		vel = tr.forward * _d.speed;
		oldPos = tr.position;
		// The bounces are always granted, even when destroy-on-hit is set, so the shot bounces
		// first and only then can damage.
		bounceCnt = maxBounceCnt;
		isStoped = false;
		enabled = true;
	}
	void Update()
	{
		t_deltaT += Time.deltaTime;
		if (t_deltaT < delT) {
			return;
		}
		t_deltaT = 0f;
		leftLife -= delT;
		if (leftLife > 0) {
			if (isStoped == false) {
				vel += gravity * delT;
				tr.position += vel * delT;
				Vector3 diff = tr.position - oldPos;
				// The sweep length equals this step's movement, so fast shots cannot skip past
				// thin colliders.
				if (Physics.SphereCast (oldPos, shotRadius, diff, out hit, diff.magnitude, lmask_attackable)) {
					if (bounceCnt > 0) {
						tr.position = hit.point + hit.normal * 0.05f;
						// The reflected velocity is damped by bounceFactor, and the shot is lifted
						// 0.05 off the surface so the next cast does not start inside it.
						vel = Vector3.Reflect (vel, hit.normal) * bounceFactor;
						bounceCnt--;
					} else {
						hitTr = hit.transform;
						if (isDestroyOnHit) {
							// A contact with the shooter's own tag is ignored unless the object is
							// tagged H.
							if (hitTr.CompareTag (d.from.tag) == false || hitTr.CompareTag ("H") == true) {
								if (p_hit) {
									var t = PoolManager.ins.GetObjectFromPool (p_hit, hit.point, Quaternion.FromToRotation (p_hit.forward, hit.normal));
									t.SendMessage ("Init", d, SendMessageOptions.DontRequireReceiver);
								}
								hitTr.SendMessage ("OnHit", d, SendMessageOptions.DontRequireReceiver);
								if (isArrow) {
									enabled = false;
									tr.SetParent (hitTr);
									// Stuck arrows are unparented back to the pool root when they
									// are returned after 3 s.
									LeanTween.delayedCall (3, () => {
										PoolManager.ins.ReturnObjToPoolAndSetParentToPoolRoot (d.p, this);
									});
								} else {
									PoolManager.ins.ReturnObjToPool (d.p, this);
								}
							}
						} else {
							isStoped = true;
							tr.position = hit.point;
							// Stopping zeroes the remaining life, so the next tick takes the
							// expiry branch. That branch spawns the effect at this point and
							// returns the shot to the pool.
							leftLife = 0;
						}
					}
				}
				oldPos = tr.position;
				if (isFaceVelDir) {
					meshRoot.forward = vel;
				}
			}
		} else {
			if (p_hit) {
				// Expiry effect spawns where the shot is; a stopped shot sits at its hit point.
				var t = PoolManager.ins.GetObjectFromPool (p_hit, tr.position, Quaternion.FromToRotation (p_hit.forward, hit.normal));
				// The effect gets the damage info as well, through its own Init.
				t.SendMessage ("Init", d, SendMessageOptions.DontRequireReceiver);
			}
			PoolManager.ins.ReturnObjToPool (d.p, this);
		}
	}
}
